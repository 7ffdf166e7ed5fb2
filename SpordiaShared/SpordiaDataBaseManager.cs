/*
 * Keeps one process-wide list of training records and a per-day table of planned distances. It
 * loads both from an XML data file and saves both back, together with the activation key, from
 * which it tracks the licence state. Records report their own changes through OnDataChanged,
 * OnFilterChanged and OnSelectionChanged, which turn a record into its index in Records and raise
 * the matching event; list-wide operations raise RecordCountChanged, SortingChanged or
 * PlanningChanged instead. StorePlanning stores plans per day, GetPlanning sums them over a range,
 * and SaveData merges them back into ranges. StartUpOchrana must run before LoadData or before
 * ActivationKey is set, so that the computer id used for the key check exists.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;

using FenviNix;
using LicenceServer;

namespace SpordiaDBManager
{
    /// <summary>
    /// Holds the trainings and plans of one data file (plain XML) and the activation key stored
    /// in it. Every change raises its event synchronously.
    /// </summary>
    public class SpordiaDataBaseManager : ISpordiaDataBaseManager
    {
        /// <summary>
        /// Record dates carry a time of day, while plan dates are whole days.
        /// </summary>
        private const string DateTimeFormat = "yyyy-MM-ddTHH:mm:ss";
        private const string DateFormat = "yyyy-MM-dd";

        /// <summary>
        /// Created on first use. The private constructor is also used by LoadData to write an empty
        /// data file.
        /// </summary>
        private static SpordiaDataBaseManager myInstance = new SpordiaDataBaseManager();

        /// <summary>
        /// The same list instance is kept for the object's lifetime: loading and sorting clear and
        /// refill it, so references obtained from Records stay current.
        /// </summary>
        private List<SpordiaRecord> myRecords = new List<SpordiaRecord>();
        /// <summary>
        /// Plans per day: a plan for a range is spread evenly over its days.
        /// </summary>
        private SortedDictionary<DateTime, SpordiaPlanningValues> myPlanning = new SortedDictionary<DateTime, SpordiaPlanningValues>();

        /// <summary>
        /// Kept as read from the file or as set. SaveData writes it, and a null key becomes an
        /// empty element.
        /// </summary>
        private string myActivationKey;
        private string myPocitacID;
        /// <summary>
        /// Stays true until a key is accepted, either when ActivationKey is set or when LoadData
        /// reads a non-empty key.
        /// </summary>
        private bool myTrial = true;
        /// <summary>
        /// Set only by LoadData; setting ActivationKey does not change it.
        /// </summary>
        private bool myInvalidKey;

        /// <summary>
        /// While these flags are true, the matching per-record events are not raised.
        /// FireSelectionChanged and FireFilterChanged ignore the flags.
        /// </summary>
        private bool myIgnoreSelectionChanged;
        private bool myIgnoreFilterChanged;

        public event EventHandler<SpordiaDataChangedEventArgs> DataChanged;
        public event EventHandler<SpordiaDataChangedEventArgs> FilterChanged;
        public event EventHandler<SpordiaDataChangedEventArgs> SelectionChanged;
        public event EventHandler RecordCountChanged;
        public event EventHandler PlanningChanged;
        public event EventHandler SortingChanged;

        private SpordiaDataBaseManager()
        {
        }

        public static SpordiaDataBaseManager Instance
        {
            get { return myInstance; }
        }

        public List<SpordiaRecord> Records
        {
            get { return myRecords; }
        }

        #region licence
        /// <summary>
        /// Start-up protection: takes this computer's id, against which the licence server checks
        /// the key that LoadData reads from the data file.
        /// </summary>
        public void StartUpOchrana()
        {
            // Environment.MachineName serves as the id, which is null until this runs.
            myPocitacID = Environment.MachineName;
        }

        public string PocitacID
        {
            get { return myPocitacID; }
        }

        public bool Trial
        {
            get { return myTrial; }
        }

        /// <summary>
        /// True when the key stored in the loaded data file was refused by the licence server.
        /// </summary>
        public bool InvalidKey
        {
            get { return myInvalidKey; }
        }

        public string ActivationKey
        {
            get { return myActivationKey; }
            set
            {
                myActivationKey = value;
                // A key refused by the licence server makes the program a trial again, while
                // InvalidKey keeps its value from the last load.
                myTrial = !SpordiaLicenceServer.IsKeyValid(myPocitacID, value);
            }
        }
        #endregion

        #region events
        public bool IgnoreSelectionChanged
        {
            get { return myIgnoreSelectionChanged; }
            set { myIgnoreSelectionChanged = value; }
        }

        public bool IgnoreFilterChanged
        {
            get { return myIgnoreFilterChanged; }
            set { myIgnoreFilterChanged = value; }
        }

        /// <summary>
        /// Sends a single event with index -1 for the whole list. A caller can mute per-record
        /// events with IgnoreSelectionChanged, change many records, then announce the change once.
        /// </summary>
        public void FireSelectionChanged()
        {
            if (SelectionChanged != null)
            {
                SelectionChanged(this, new SpordiaDataChangedEventArgs(-1, SpordiaDataEntryEnum.Selected));
            }
        }

        public void FireFilterChanged()
        {
            if (FilterChanged != null)
            {
                FilterChanged(this, new SpordiaDataChangedEventArgs(-1, SpordiaDataEntryEnum.Filtered));
            }
        }

        /// <summary>
        /// Called by a record's setters. A record that is not in Records raises nothing.
        /// </summary>
        internal void OnDataChanged(SpordiaRecord record_in, SpordiaDataEntryEnum dataEntry_in)
        {
            // IndexOf is a linear search, so each record change costs time in proportion to the
            // list length. The index reported is the record's current position, after any sort or
            // insert.
            int index = myRecords.IndexOf(record_in);
            // DataChanged has no ignore flag and is raised for every change of a record in the
            // list.
            if (index >= 0 && DataChanged != null)
            {
                DataChanged(this, new SpordiaDataChangedEventArgs(index, dataEntry_in));
            }
        }

        internal void OnFilterChanged(SpordiaRecord record_in, SpordiaDataEntryEnum dataEntry_in)
        {
            int index = myRecords.IndexOf(record_in);
            if (index >= 0 && !myIgnoreFilterChanged && FilterChanged != null)
            {
                FilterChanged(this, new SpordiaDataChangedEventArgs(index, dataEntry_in));
            }
        }

        internal void OnSelectionChanged(SpordiaRecord record_in, SpordiaDataEntryEnum dataEntry_in)
        {
            int index = myRecords.IndexOf(record_in);
            if (index >= 0 && !myIgnoreSelectionChanged && SelectionChanged != null)
            {
                SelectionChanged(this, new SpordiaDataChangedEventArgs(index, dataEntry_in));
            }
        }

        private void OnRecordCountChanged()
        {
            if (RecordCountChanged != null)
            {
                RecordCountChanged(this, EventArgs.Empty);
            }
        }

        private void OnPlanningChanged()
        {
            if (PlanningChanged != null)
            {
                PlanningChanged(this, EventArgs.Empty);
            }
        }
        #endregion

        #region records
        public void InsertRecord(int index_in, SpordiaRecord record_in)
        {
            // List.Insert throws for an index outside 0 to Count, and then no event is raised.
            myRecords.Insert(index_in, record_in);
            OnRecordCountChanged();
        }

        public void DeleteRecord(int index_in)
        {
            myRecords.RemoveAt(index_in);
            OnRecordCountChanged();
        }

        public void DeleteSelectedRecords()
        {
            // RecordCountChanged is raised even when no record was selected and nothing was
            // removed.
            myRecords.RemoveAll(record => record.Selected);
            OnRecordCountChanged();
        }

        /// <summary>
        /// Sorts Records by key k = |sorting_in|: 1 sport, 2 date, 3 name, 4 distance, 5 time,
        /// 6 speed; +k descending, -k ascending. Equal keys keep their order.
        /// </summary>
        public void SortRecords(int sorting_in)
        {
            // Keys are boxed as object, so OrderBy compares them through each value's own
            // IComparable: enums by value, dates by time, names as strings.
            Func<SpordiaRecord, object> key;
            switch (Math.Abs(sorting_in))
            {
                case 1:
                    key = record => record.SportType;
                    break;
                case 2:
                    key = record => record.TrainingDate;
                    break;
                case 3:
                    key = record => record.TrainingName;
                    break;
                case 4:
                    key = record => record.TrainingLength;
                    break;
                case 5:
                    key = record => record.TrainingTime;
                    break;
                // Any value other than 1 to 5 in absolute value, including 0, sorts by speed.
                // Unknown speeds of -1 then come last when descending and first when ascending.
                default:
                    key = record => GetSpeed(record);
                    break;
            }
            List<SpordiaRecord> sorted;
            if (sorting_in > 0)
            {
                // LINQ ordering is deferred, so ToList must build the sorted copy before the list
                // is cleared; otherwise the result would be empty.
                sorted = myRecords.OrderByDescending(key).ToList();
            }
            else
            {
                sorted = myRecords.OrderBy(key).ToList();
            }
            myRecords.Clear();
            myRecords.AddRange(sorted);
            if (SortingChanged != null)
            {
                SortingChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Speed in km/h, -1 when distance or time is unknown.
        /// </summary>
        private static double GetSpeed(SpordiaRecord record_in)
        {
            // Example: 10000 metres in 30 minutes gives 10000 / (1000 × 0.5) = 20 km/h. A length
            // of 0 with a positive time gives 0, which still counts as known.
            double hours = record_in.TrainingTime.TotalHours;
            if (record_in.TrainingLength >= 0.0 && hours > 0.0)
            {
                return record_in.TrainingLength / (1000.0 * hours);
            }
            return -1;
        }
        #endregion

        #region planning
        /// <summary>
        /// Sets the plan of one sport for the days start_in to end_in (inclusive): metres_in is
        /// spread evenly over those days.
        /// </summary>
        public void SetPlanning(DateTime start_in, DateTime end_in, double metres_in, SelnodexSportType sportType_in)
        {
            // PlanningChanged is raised once, after every day of the range has been set.
            StorePlanning(start_in, end_in, metres_in, sportType_in);
            OnPlanningChanged();
        }

        private void StorePlanning(DateTime start_in, DateTime end_in, double metres_in, SelnodexSportType sportType_in)
        {
            // The count includes both ends: a start and an end six days apart give 7 days, so 7000
            // metres becomes 1000 per day. If end_in is before start_in, the loop runs zero times,
            // so the zero or negative count is never used.
            int days = (end_in.Date - start_in.Date).Days + 1;
            for (DateTime day = start_in.Date; day <= end_in.Date; day = day.AddDays(1))
            {
                SpordiaPlanningValues values;
                // Days that already hold values for other sports keep them; only this sport's
                // daily value is overwritten, not added to.
                if (!myPlanning.TryGetValue(day, out values))
                {
                    values = new SpordiaPlanningValues();
                    myPlanning.Add(day, values);
                }
                // Any other sport type leaves the day's values unchanged, though a new empty entry
                // may still have been added.
                switch (sportType_in)
                {
                    case SelnodexSportType.Running:
                        values.RunningPlan = metres_in / days;
                        break;
                    case SelnodexSportType.RoadCycling:
                        values.RoadCyclingPlan = metres_in / days;
                        break;
                    case SelnodexSportType.MountainBikeCycling:
                        values.MountainBikeCyclingPlan = metres_in / days;
                        break;
                }
            }
        }

        /// <summary>
        /// Sets values_in to each sport's plan for the days start_in to end_in (inclusive).
        /// </summary>
        public void GetPlanning(DateTime start_in, DateTime end_in, ref SpordiaPlanningValues values_in)
        {
            // The three totals are reset before summing, so the caller's earlier values are
            // discarded.
            values_in.RunningPlan = 0;
            values_in.RoadCyclingPlan = 0;
            values_in.MountainBikeCyclingPlan = 0;
            for (DateTime day = start_in.Date; day <= end_in.Date; day = day.AddDays(1))
            {
                SpordiaPlanningValues values;
                // Days without an entry add nothing. A range covering part of a spread plan gets
                // only the covered days' share; for example, 3 of the 7 days of a 7000-metre plan
                // give 3000.
                if (myPlanning.TryGetValue(day, out values))
                {
                    values_in.AddPlan(values);
                }
            }
        }
        #endregion

        #region file
        /// <summary>
        /// Loads the data file path_in. A file that does not exist is created empty. flag_in is
        /// true when the user opens a file and false at start-up; both load the same way.
        /// </summary>
        public bool LoadData(string path_in, bool flag_in, out string message_out)
        {
            message_out = "";
            if (!File.Exists(path_in))
            {
                // A name that does not exist gets a new empty data file, which is then read as any other;
                // one that cannot be written leaves the loaded data as it is.
                if (!new SpordiaDataBaseManager().SaveData(path_in, out message_out))
                {
                    return false;
                }
            }

            // Records are parsed into a local list, and myRecords is touched only after the whole
            // file has been read, so a broken file leaves the loaded data unchanged.
            List<SpordiaRecord> records = new List<SpordiaRecord>();
            // The current plan table is kept here so the catch can restore it.
            SortedDictionary<DateTime, SpordiaPlanningValues> planning = myPlanning;
            string activationKey;
            try
            {
                XmlDocument dataXml = new XmlDocument();
                dataXml.Load(path_in);
                XmlElement root = dataXml.DocumentElement;
                // A missing ActivationKey, Records or Plans element throws inside the try and
                // fails the load.
                activationKey = root["ActivationKey"].InnerText;

                foreach (XmlElement element in root["Records"].GetElementsByTagName("Record"))
                {
                    SpordiaRecord record = new SpordiaRecord();
                    // Apart from the three text fields, every attribute is required: GetAttribute
                    // returns an empty string when one is missing, and the XmlConvert readers and
                    // Enum.Parse reject that.
                    record.TrainingDate = XmlConvert.ToDateTime(element.GetAttribute("Date"), DateTimeFormat);
                    // Sport types are stored as enum names, matching ToString in SaveData.
                    record.SportType = Enum.Parse<SelnodexSportType>(element.GetAttribute("SportType"));
                    record.TrainingLength = XmlConvert.ToDouble(element.GetAttribute("Length"));
                    record.TrainingTime = XmlConvert.ToTimeSpan(element.GetAttribute("Time"));
                    record.TrainingName = element.GetAttribute("Name");
                    record.TrainingTypeIntensity = element.GetAttribute("TypeIntensity");
                    record.TrainingNotes = element.GetAttribute("Notes");
                    record.Filtered = XmlConvert.ToBoolean(element.GetAttribute("Filtered"));
                    record.TrainingNumberOfPeople = XmlConvert.ToInt32(element.GetAttribute("NumberOfPeople"));
                    record.SetTrainingHeartRate(XmlConvert.ToInt32(element.GetAttribute("HeartRateStart")),
                                                XmlConvert.ToInt32(element.GetAttribute("HeartRateEnd")));
                    record.SetTrainingTemperature(XmlConvert.ToDouble(element.GetAttribute("TemperatureStart")),
                                                  XmlConvert.ToDouble(element.GetAttribute("TemperatureEnd")));
                    record.TrainingFeeling = XmlConvert.ToInt32(element.GetAttribute("Feeling"));
                    record.TrainingWeather = XmlConvert.ToInt32(element.GetAttribute("Weather"));
                    record.TrainingWindDirection = XmlConvert.ToInt32(element.GetAttribute("WindDirection"));
                    record.TrainingWindStrength = XmlConvert.ToInt32(element.GetAttribute("WindStrength"));
                    record.TrainingCadence = XmlConvert.ToInt32(element.GetAttribute("Cadence"));
                    record.TrainingElevation = XmlConvert.ToDouble(element.GetAttribute("Elevation"));
                    record.TrainingMaxSpeed = XmlConvert.ToDouble(element.GetAttribute("MaxSpeed"));
                    records.Add(record);
                }

                // StorePlanning fills myPlanning, so it is swapped with a new one during the read
                // and put back if the file is broken.
                myPlanning = new SortedDictionary<DateTime, SpordiaPlanningValues>();
                foreach (XmlElement element in root["Plans"].GetElementsByTagName("Plan"))
                {
                    StorePlanning(XmlConvert.ToDateTime(element.GetAttribute("Start"), DateFormat),
                                  XmlConvert.ToDateTime(element.GetAttribute("End"), DateFormat),
                                  XmlConvert.ToDouble(element.GetAttribute("Metres")),
                                  Enum.Parse<SelnodexSportType>(element.GetAttribute("Sport")));
                }
            }
            catch (Exception excp_in)
            {
                // Restoring the previous table discards the plans read so far, since StorePlanning
                // wrote them into the new table.
                myPlanning = planning;
                message_out = "The data file " + path_in + " could not be read: " + excp_in.Message;
                return false;
            }

            myRecords.Clear();
            myRecords.AddRange(records);
            // The stored key is checked with the licence server.
            myActivationKey = activationKey;
            // An empty key is an ordinary trial, not an invalid key. A non-empty key refused by
            // the server sets both Trial and InvalidKey.
            if (string.IsNullOrEmpty(activationKey))
            {
                myTrial = true;
                myInvalidKey = false;
            }
            else
            {
                myTrial = !SpordiaLicenceServer.IsKeyValid(myPocitacID, activationKey);
                myInvalidKey = myTrial;
            }
            // Both events are raised after the new records, plans and key are all in place, so
            // handlers see a consistent state.
            OnRecordCountChanged();
            OnPlanningChanged();
            return true;
        }

        /// <summary>
        /// Writes the records, the plans and the activation key to the data file path_in.
        /// </summary>
        public bool SaveData(string path_in, out string message_out)
        {
            message_out = "";
            XmlDocument dataXml = new XmlDocument();
            dataXml.AppendChild(dataXml.CreateXmlDeclaration("1.0", "utf-8", null));
            XmlElement root = dataXml.CreateElement("SpordiaData");
            dataXml.AppendChild(root);
            XmlElement activationKey = dataXml.CreateElement("ActivationKey");
            // A null key is written as an empty element, which LoadData reads back as no key.
            activationKey.InnerText = myActivationKey ?? "";
            root.AppendChild(activationKey);

            XmlElement records = dataXml.CreateElement("Records");
            root.AppendChild(records);
            foreach (SpordiaRecord record in myRecords)
            {
                XmlElement element = dataXml.CreateElement("Record");
                element.SetAttribute("Date", XmlConvert.ToString(record.TrainingDate, DateTimeFormat));
                element.SetAttribute("SportType", record.SportType.ToString());
                // Numbers, time spans and booleans use XmlConvert's culture-independent forms,
                // which LoadData reads with the matching XmlConvert calls; the time span is
                // written in the XML duration form.
                element.SetAttribute("Length", XmlConvert.ToString(record.TrainingLength));
                element.SetAttribute("Time", XmlConvert.ToString(record.TrainingTime));
                element.SetAttribute("Name", record.TrainingName);
                element.SetAttribute("TypeIntensity", record.TrainingTypeIntensity);
                element.SetAttribute("Notes", record.TrainingNotes);
                element.SetAttribute("Filtered", XmlConvert.ToString(record.Filtered));
                element.SetAttribute("NumberOfPeople", XmlConvert.ToString(record.TrainingNumberOfPeople));
                // Heart rate and temperature are written from their start and end properties, and
                // LoadData sets them back as pairs through SetTrainingHeartRate and
                // SetTrainingTemperature.
                element.SetAttribute("HeartRateStart", XmlConvert.ToString(record.TrainingHeartRateStart));
                element.SetAttribute("HeartRateEnd", XmlConvert.ToString(record.TrainingHeartRateEnd));
                element.SetAttribute("TemperatureStart", XmlConvert.ToString(record.TrainingTemperatureStart));
                element.SetAttribute("TemperatureEnd", XmlConvert.ToString(record.TrainingTemperatureEnd));
                element.SetAttribute("Feeling", XmlConvert.ToString(record.TrainingFeeling));
                element.SetAttribute("Weather", XmlConvert.ToString(record.TrainingWeather));
                element.SetAttribute("WindDirection", XmlConvert.ToString(record.TrainingWindDirection));
                element.SetAttribute("WindStrength", XmlConvert.ToString(record.TrainingWindStrength));
                element.SetAttribute("Cadence", XmlConvert.ToString(record.TrainingCadence));
                element.SetAttribute("Elevation", XmlConvert.ToString(record.TrainingElevation));
                element.SetAttribute("MaxSpeed", XmlConvert.ToString(record.TrainingMaxSpeed));
                records.AppendChild(element);
            }

            // Runs of days with the same plan of a sport are written as one plan for the run.
            XmlElement plans = dataXml.CreateElement("Plans");
            root.AppendChild(plans);
            // Each of the three planned sports is handled separately, walking the days in date
            // order because myPlanning is sorted.
            foreach (SelnodexSportType sportType in new SelnodexSportType[] { SelnodexSportType.Running, SelnodexSportType.RoadCycling, SelnodexSportType.MountainBikeCycling })
            {
                // The run starts empty with a daily plan of 0, so the first day normally closes
                // it, and AppendPlan writes nothing for that empty run.
                DateTime start = DateTime.MinValue;
                DateTime end = DateTime.MinValue;
                double dayPlan = 0;
                foreach (KeyValuePair<DateTime, SpordiaPlanningValues> pair in myPlanning)
                {
                    double plan = pair.Value.GetPlan(sportType);
                    // A day extends the run only when it directly follows the run's last day and
                    // has exactly the same daily value. Example: three consecutive days of 1000
                    // each become one plan of 3000, which LoadData spreads back to 1000 per day; a
                    // missing day or a different value starts a new run.
                    if (plan == dayPlan && pair.Key == end.AddDays(1))
                    {
                        end = pair.Key;
                        continue;
                    }
                    // A day that has an entry but no plan for this sport starts a run of 0, which
                    // AppendPlan skips.
                    AppendPlan(plans, sportType, start, end, dayPlan);
                    start = pair.Key;
                    end = pair.Key;
                    dayPlan = plan;
                }
                // The last open run is written after the loop.
                AppendPlan(plans, sportType, start, end, dayPlan);
            }

            try
            {
                // Only the write is guarded; a failure returns false with message_out set.
                dataXml.Save(path_in);
            }
            catch (Exception excp_in)
            {
                message_out = "The data file " + path_in + " could not be written: " + excp_in.Message;
                return false;
            }
            return true;
        }

        private static void AppendPlan(XmlElement plans_in, SelnodexSportType sportType_in, DateTime start_in, DateTime end_in, double dayPlan_in)
        {
            // A run with a daily plan of 0 stores nothing, so days without a plan never appear in
            // the file.
            if (dayPlan_in == 0)
            {
                return;
            }
            XmlElement element = plans_in.OwnerDocument.CreateElement("Plan");
            element.SetAttribute("Sport", sportType_in.ToString());
            element.SetAttribute("Start", XmlConvert.ToString(start_in, DateFormat));
            element.SetAttribute("End", XmlConvert.ToString(end_in, DateFormat));
            // Metres is the daily value times the number of days, both ends included, which
            // reverses the split done in StorePlanning.
            element.SetAttribute("Metres", XmlConvert.ToString(dayPlan_in * ((end_in - start_in).Days + 1)));
            plans_in.AppendChild(element);
        }
        #endregion
    }
}
