using System;
using System.Collections.Generic;

using FenviNix;

namespace SpordiaDBManager
{
    public interface ISpordiaDataBaseManager
    {
        List<SpordiaRecord> Records { get; }

        /// <summary>
        /// True in trial mode, which holds until a key is accepted.
        /// </summary>
        bool Trial { get; }

        /// <summary>
        /// The key stored in the data file. Setting it checks it with the licence server and sets
        /// Trial.
        /// </summary>
        string ActivationKey { get; set; }

        /// <summary>
        /// Id of this computer, which the user sends to obtain a key.
        /// </summary>
        string PocitacID { get; }

        /// <summary>
        /// While true, Selected changes raise no SelectionChanged.
        /// </summary>
        bool IgnoreSelectionChanged { get; set; }

        /// <summary>
        /// While true, Filtered changes raise no FilterChanged.
        /// </summary>
        bool IgnoreFilterChanged { get; set; }

        void FireSelectionChanged();
        void FireFilterChanged();

        event EventHandler<SpordiaDataChangedEventArgs> DataChanged;
        event EventHandler<SpordiaDataChangedEventArgs> FilterChanged;
        event EventHandler<SpordiaDataChangedEventArgs> SelectionChanged;
        event EventHandler RecordCountChanged;
        event EventHandler PlanningChanged;
        event EventHandler SortingChanged;

        void SortRecords(int sorting_in);
        void InsertRecord(int index_in, SpordiaRecord record_in);
        void DeleteRecord(int index_in);
        void DeleteSelectedRecords();

        bool LoadData(string path_in, bool flag_in, out string message_out);
        bool SaveData(string path_in, out string message_out);

        void GetPlanning(DateTime start_in, DateTime end_in, ref SpordiaPlanningValues values_in);
        void SetPlanning(DateTime start_in, DateTime end_in, double metres_in, SelnodexSportType sportType_in);
    }
}
