/*
 * Holds one training's values, each field starting at a sentinel that marks it unknown or unset,
 * and reports every change through the database manager's singleton. Plain setters store the value
 * and then notify with the matching SpordiaDataEntryEnum member. The heart rate and temperature
 * pairs are read-only and written only through their Set methods, so both ends change under one
 * notification. Filtering and selection go to their own manager calls rather than OnDataChanged.
 */
using System;

using FenviNix;

namespace SpordiaDBManager
{
    /// <summary>
    /// One training. Each setter tells the database manager, which raises DataChanged,
    /// FilterChanged or SelectionChanged for the record. Lengths are in metres, speeds in km/h
    /// and temperatures in Celsius.
    /// </summary>
    public class SpordiaRecord
    {
        /// <summary>
        /// The default DateTime has Ticks 0, so a new record starts with no date.
        /// </summary>
        private DateTime myTrainingDate;
        /// <summary>
        /// This -1 and the negative TimeSpan below make a new record's distance and duration
        /// unknown until they are set.
        /// </summary>
        private double myTrainingLength = -1;
        private TimeSpan myTrainingTime = TimeSpan.FromTicks(-1);
        private SelnodexSportType mySportType;
        private bool myFiltered;
        private bool mySelected;
        private string myTrainingName = "";
        private string myTrainingTypeIntensity = "";
        private string myTrainingNotes = "";
        /// <summary>
        /// Starts at 1, the solo value, not at 0.
        /// </summary>
        private int myTrainingNumberOfPeople = 1;
        /// <summary>
        /// Feeling, weather and the two wind fields start at 0, which their properties read as not
        /// set.
        /// </summary>
        private int myTrainingFeeling;
        private int myTrainingWeather;
        private int myTrainingWindDirection;
        private int myTrainingWindStrength;
        private int myTrainingCadence;
        /// <summary>
        /// Both start at -1, so elevation and max speed are unknown on a new record.
        /// </summary>
        private double myTrainingElevation = -1;
        private double myTrainingMaxSpeed = -1;
        /// <summary>
        /// The start defaults to 0, which fails the &gt; 0 check, so a new record has no heart
        /// rate.
        /// </summary>
        private int myTrainingHeartRateStart;
        private int myTrainingHeartRateEnd;
        /// <summary>
        /// -100 is below the -31 limit, so a new record has no temperature, and the end already
        /// holds the single-value marker.
        /// </summary>
        private double myTrainingTemperatureStart = -100;
        private double myTrainingTemperatureEnd = -100;

        public SpordiaRecord()
        {
        }

        /// <summary>
        /// Date and time of day of the start; Ticks 0 = no date.
        /// </summary>
        public DateTime TrainingDate
        {
            get { return myTrainingDate; }
            set
            {
                myTrainingDate = value;
                // The value is stored before the manager is told, so handlers that read the record
                // see the new date. CalcTrainingStartTime has the same value as
                // SE_TRAINING_SEANCE_START_TIMES, so the statistics plug-in's start-time field
                // reads as changed too.
                SpordiaDataBaseManager.Instance.OnDataChanged(this, SpordiaDataEntryEnum.CalcTrainingStartTime);
            }
        }

        /// <summary>
        /// Distance in metres; negative = unknown.
        /// </summary>
        public double TrainingLength
        {
            get { return myTrainingLength; }
            set
            {
                myTrainingLength = value;
                // TrainingLength equals SE_TRAINING_SEANCE_DISTANCES, so this one notification
                // also covers the plug-in's distance field. The old value is not compared, so
                // assigning the same length notifies again.
                SpordiaDataBaseManager.Instance.OnDataChanged(this, SpordiaDataEntryEnum.TrainingLength);
            }
        }

        /// <summary>
        /// Duration; negative = unknown.
        /// </summary>
        public TimeSpan TrainingTime
        {
            get { return myTrainingTime; }
            set
            {
                myTrainingTime = value;
                // Shares its value with SE_TRAINING_SEANCE_DURATIONS, so duration listeners are
                // reached as well.
                SpordiaDataBaseManager.Instance.OnDataChanged(this, SpordiaDataEntryEnum.TrainingTime);
            }
        }

        public SelnodexSportType SportType
        {
            get { return mySportType; }
            set
            {
                mySportType = value;
                // Shares its value with SE_TRAINING_SEANCE_INDICES, so a sport change also reaches
                // the plug-in's index field.
                SpordiaDataBaseManager.Instance.OnDataChanged(this, SpordiaDataEntryEnum.SportType);
            }
        }

        /// <summary>
        /// Excluded by the user.
        /// </summary>
        public bool Filtered
        {
            get { return myFiltered; }
            set
            {
                myFiltered = value;
                // Goes to OnFilterChanged, so the manager reports a filter change rather than a
                // data change.
                SpordiaDataBaseManager.Instance.OnFilterChanged(this, SpordiaDataEntryEnum.Filtered);
            }
        }

        public bool Selected
        {
            get { return mySelected; }
            set
            {
                mySelected = value;
                // Reported through OnSelectionChanged, kept apart from both data and filter
                // changes.
                SpordiaDataBaseManager.Instance.OnSelectionChanged(this, SpordiaDataEntryEnum.Selected);
            }
        }

        public string TrainingName
        {
            get { return myTrainingName; }
            set
            {
                myTrainingName = value;
                // The value is stored as given; the empty-string defaults only make a new record's
                // texts non-null.
                SpordiaDataBaseManager.Instance.OnDataChanged(this, SpordiaDataEntryEnum.TrainingName);
            }
        }

        public string TrainingTypeIntensity
        {
            get { return myTrainingTypeIntensity; }
            set
            {
                myTrainingTypeIntensity = value;
                SpordiaDataBaseManager.Instance.OnDataChanged(this, SpordiaDataEntryEnum.TrainingTypeIntensity);
            }
        }

        public string TrainingNotes
        {
            get { return myTrainingNotes; }
            set
            {
                myTrainingNotes = value;
                SpordiaDataBaseManager.Instance.OnDataChanged(this, SpordiaDataEntryEnum.TrainingNotes);
            }
        }

        /// <summary>
        /// 1 solo, 2 to 9 the count, 10 peloton.
        /// </summary>
        public int TrainingNumberOfPeople
        {
            get { return myTrainingNumberOfPeople; }
            set
            {
                myTrainingNumberOfPeople = value;
                SpordiaDataBaseManager.Instance.OnDataChanged(this, SpordiaDataEntryEnum.TrainingNumberOfPeople);
            }
        }

        /// <summary>
        /// 1 to 8; 0 = not set.
        /// </summary>
        public int TrainingFeeling
        {
            get { return myTrainingFeeling; }
            set
            {
                myTrainingFeeling = value;
                SpordiaDataBaseManager.Instance.OnDataChanged(this, SpordiaDataEntryEnum.TrainingFeeling);
            }
        }

        /// <summary>
        /// 1 to 8; 0 = not set.
        /// </summary>
        public int TrainingWeather
        {
            get { return myTrainingWeather; }
            set
            {
                myTrainingWeather = value;
                SpordiaDataBaseManager.Instance.OnDataChanged(this, SpordiaDataEntryEnum.TrainingWeather);
            }
        }

        /// <summary>
        /// 1 to 9; 0 = not set.
        /// </summary>
        public int TrainingWindDirection
        {
            get { return myTrainingWindDirection; }
            set
            {
                myTrainingWindDirection = value;
                SpordiaDataBaseManager.Instance.OnDataChanged(this, SpordiaDataEntryEnum.TrainingWindDirection);
            }
        }

        /// <summary>
        /// 1 to 5; 0 = not set.
        /// </summary>
        public int TrainingWindStrength
        {
            get { return myTrainingWindStrength; }
            set
            {
                myTrainingWindStrength = value;
                SpordiaDataBaseManager.Instance.OnDataChanged(this, SpordiaDataEntryEnum.TrainingWindStrength);
            }
        }

        /// <summary>
        /// > 0 = set.
        /// </summary>
        public int TrainingCadence
        {
            get { return myTrainingCadence; }
            set
            {
                myTrainingCadence = value;
                SpordiaDataBaseManager.Instance.OnDataChanged(this, SpordiaDataEntryEnum.TrainingCadence);
            }
        }

        /// <summary>
        /// Elevation gain in metres; negative = unknown.
        /// </summary>
        public double TrainingElevation
        {
            get { return myTrainingElevation; }
            set
            {
                myTrainingElevation = value;
                SpordiaDataBaseManager.Instance.OnDataChanged(this, SpordiaDataEntryEnum.TrainingElevation);
            }
        }

        /// <summary>
        /// Maximal speed in km/h; <= 0 = unknown.
        /// </summary>
        public double TrainingMaxSpeed
        {
            get { return myTrainingMaxSpeed; }
            set
            {
                myTrainingMaxSpeed = value;
                SpordiaDataBaseManager.Instance.OnDataChanged(this, SpordiaDataEntryEnum.TrainingMaxSpeed);
            }
        }

        /// <summary>
        /// Heart rate in bpm; > 0 = set.
        /// </summary>
        public int TrainingHeartRateStart
        {
            get { return myTrainingHeartRateStart; }
        }

        /// <summary>
        /// End of the heart rate range; -1 = a single value.
        /// </summary>
        public int TrainingHeartRateEnd
        {
            get { return myTrainingHeartRateEnd; }
        }

        /// <summary>
        /// Writes both ends before a single notification, so a handler never sees a new start
        /// paired with an old end. For example, (150, -1) records a single 150 bpm and (140, 160)
        /// records a range. Both values are stored unchecked.
        /// </summary>
        public void SetTrainingHeartRate(int start_in, int end_in)
        {
            myTrainingHeartRateStart = start_in;
            myTrainingHeartRateEnd = end_in;
            // TrainingHeartRate is the one entry for both ends; the enum has no separate start or
            // end member.
            SpordiaDataBaseManager.Instance.OnDataChanged(this, SpordiaDataEntryEnum.TrainingHeartRate);
        }

        /// <summary>
        /// Temperature in Celsius; valid only if > -31.
        /// </summary>
        public double TrainingTemperatureStart
        {
            get { return myTrainingTemperatureStart; }
        }

        /// <summary>
        /// End of the temperature range; -100 = a single value.
        /// </summary>
        public double TrainingTemperatureEnd
        {
            get { return myTrainingTemperatureEnd; }
        }

        /// <summary>
        /// Follows the same pattern as SetTrainingHeartRate: (12, -100) stores a single 12 °C, (8,
        /// 14) stores a range, and any start of -31 or below reads as no temperature.
        /// </summary>
        public void SetTrainingTemperature(double start_in, double end_in)
        {
            myTrainingTemperatureStart = start_in;
            myTrainingTemperatureEnd = end_in;
            SpordiaDataBaseManager.Instance.OnDataChanged(this, SpordiaDataEntryEnum.TrainingTemperature);
        }
    }
}
