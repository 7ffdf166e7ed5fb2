using System;

namespace SpordiaDBManager
{
    /// <summary>
    /// The field of a record that has changed.
    /// </summary>
    public enum SpordiaDataEntryEnum
    {
        /// <summary>
        /// TrainingDate, which holds the start time of the training too.
        /// </summary>
        CalcTrainingStartTime,
        TrainingLength,
        TrainingTime,
        SportType,
        Filtered,
        Selected,
        TrainingName,
        TrainingTypeIntensity,
        TrainingNotes,
        TrainingNumberOfPeople,
        TrainingHeartRate,
        TrainingTemperature,
        TrainingFeeling,
        TrainingWeather,
        TrainingWindDirection,
        TrainingWindStrength,
        TrainingCadence,
        TrainingElevation,
        TrainingMaxSpeed,
        SE_TRAINING_RECORD_X_COORDINATES,
        /// <summary>
        /// The statistics plug-in's names of the fields its graph is drawn from.
        /// </summary>
        SE_TRAINING_SEANCE_INDICES = SportType,
        SE_TRAINING_SEANCE_START_TIMES = CalcTrainingStartTime,
        SE_TRAINING_SEANCE_DURATIONS = TrainingTime,
        SE_TRAINING_SEANCE_DISTANCES = TrainingLength
    }

    public class SpordiaDataChangedEventArgs : EventArgs
    {
        private int myIndex;
        private SpordiaDataEntryEnum myDataEntry;

        public SpordiaDataChangedEventArgs(int index_in, SpordiaDataEntryEnum dataEntry_in)
        {
            myIndex = index_in;
            myDataEntry = dataEntry_in;
        }

        /// <summary>
        /// Index of the changed record in Records, -1 when any record may have changed.
        /// </summary>
        public int Index
        {
            get { return myIndex; }
        }

        public SpordiaDataEntryEnum DataEntry
        {
            get { return myDataEntry; }
        }
    }
}
