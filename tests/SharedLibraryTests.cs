/*
 * Exercises the configuration singleton and the database singleton against copies of the shipped
 * config.xml and demo data file, placed in a temporary folder of their own for each test. xUnit
 * builds a new instance for every test, so the constructor creates that folder and calls
 * StartUpOchrana before each test, and Dispose removes the folder afterwards. The singletons keep
 * their state from one test to the next. Tests that change Language or subscribe to events
 * therefore undo this in finally blocks or at their end. Event tests add one string per handler
 * call to a list and compare the whole list, which checks both which events fire and in what
 * order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

using FenviNix;
using SpordiaConfiguration;
using SpordiaDBManager;
using Xunit;

namespace Spordia.Tests
{
    /// <summary>
    /// The shared library's configuration manager, database manager and licence check, on the
    /// config.xml and demo data file that ship with the program. Both managers are singletons,
    /// so these tests share a collection with the other tests that use them.
    /// </summary>
    [Collection("SpordiaConfigurationManager")]
    public class SharedLibraryTests : IDisposable
    {
        /// <summary>
        /// Four levels up from the test binaries; CopyShipped takes config.xml and demo_data.ixtezo
        /// from here, so if the output folder depth changes, every test that copies a shipped file
        /// fails.
        /// </summary>
        private static readonly string ProgramSource = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "..", "..", "..", "..", "Selnodex"));

        /// <summary>
        /// The "N" format gives 32 hex digits without hyphens, so each test instance gets a folder
        /// name no other run uses.
        /// </summary>
        private readonly string myFolder = Path.Combine(Path.GetTempPath(), "SharedLibraryTests." + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Both references point at the process-wide instances, so every test sees what earlier
        /// tests left in them.
        /// </summary>
        private readonly SpordiaConfigurationManager myConfig = SpordiaConfigurationManager.Instance;
        private readonly SpordiaDataBaseManager myDB = SpordiaDataBaseManager.Instance;

        public SharedLibraryTests()
        {
            Directory.CreateDirectory(myFolder);
            // Runs before every test, ahead of any LoadData on the shared database manager.
            myDB.StartUpOchrana();
        }

        public void Dispose()
        {
            // Recursive delete takes the copies and any saved files with it; xUnit calls Dispose
            // even after a failed assertion.
            Directory.Delete(myFolder, true);
        }

        /// <summary>
        /// Copies a shipped file into the test folder and returns the copy's path; overwrite is on,
        /// so calling it again in the same test (as LoadDemo does) restores the unmodified file.
        /// </summary>
        private string CopyShipped(string name_in)
        {
            string path = Path.Combine(myFolder, name_in);
            File.Copy(Path.Combine(ProgramSource, name_in), path, true);
            return path;
        }

        private void LoadDemo()
        {
            string message;
            // The out message is the assertion text, so a failed load shows its reason in the test
            // output.
            Assert.True(myDB.LoadData(CopyShipped("demo_data.ixtezo"), false, out message), message);
            // A successful load must also leave the message empty, not just return true.
            Assert.Equal("", message);
        }

        #region configuration
        [Fact]
        public void ShippedConfigurationLoads()
        {
            myConfig.Init(CopyShipped("config.xml"));

            Assert.False(myConfig.ErrorStatus, myConfig.ErrorDescription);
            Assert.Equal(0, myConfig.Language);
            Assert.Equal("d. M. yyyy", myConfig.DateFormat);
            Assert.Equal("", myConfig.DBPath);
            // Init splits the given path, so the directory is the test folder and the name is the
            // bare file name.
            Assert.Equal(myFolder, myConfig.ConfigFileDirectory);
            Assert.Equal("config.xml", myConfig.ConfigFileName);
            // The layout shows the main plug-in and the planning plug-in side by side.
            XmlNode grid = myConfig.TopXmlGrid;
            Assert.Equal("Vertical", grid.Attributes["Orientation"].Value);
            Assert.Equal(2, grid.ChildNodes.Count);
            Assert.Equal("MainPlugin", grid.ChildNodes[0].Attributes["Id"].Value);
            Assert.Equal("eLanvoVex", grid.ChildNodes[1].Attributes["Id"].Value);
            // MainPluginEditConfig is keyed by sport name and holds lists of field names for that
            // sport.
            Assert.Contains("HeartRate", myConfig.MainPluginEditConfig["Running"]);
            Assert.Contains("Cadence", myConfig.MainPluginEditConfig["RoadCycling"]);
            Assert.Contains("GainElevation", myConfig.MainPluginEditConfig["MountainBikeCycling"]);
        }

        [Fact]
        public void SettersAndBeforeGoingDownRaiseTheirEvents()
        {
            myConfig.Init(CopyShipped("config.xml"));
            List<string> raised = new List<string>();
            // Each handler reads the property when the event fires, so the recorded text proves
            // the new value was already stored before the event was raised.
            EventHandler language = (sender, e) => raised.Add("Language " + myConfig.Language);
            EventHandler distance = (sender, e) => raised.Add("DistanceUnit " + myConfig.DistanceUnit);
            EventHandler temperature = (sender, e) => raised.Add("TemperatureUnit " + myConfig.TemperatureUnit);
            EventHandler dateFormat = (sender, e) => raised.Add("DateFormat " + myConfig.DateFormat);
            EventHandler goingDown = (sender, e) => raised.Add("GoingDown");
            myConfig.LanguageChanged += language;
            myConfig.DistanceUnitChanged += distance;
            myConfig.TemperatureUnitChanged += temperature;
            myConfig.DateFormatChanged += dateFormat;
            myConfig.GoingDown += goingDown;
            try
            {
                myConfig.Language = 2;
                myConfig.DistanceUnit = 1;
                myConfig.TemperatureUnit = 1;
                myConfig.DateFormat = "dd. MM. yyyy";
                myConfig.BeforeGoingDown();
            }
            finally
            {
                myConfig.LanguageChanged -= language;
                myConfig.DistanceUnitChanged -= distance;
                myConfig.TemperatureUnitChanged -= temperature;
                myConfig.DateFormatChanged -= dateFormat;
                myConfig.GoingDown -= goingDown;
                // Reset after unsubscribing, so it is not recorded but later tests still see the
                // default language.
                myConfig.Language = 0;
            }

            // Five entries in the order the setters and BeforeGoingDown were called, one per
            // change.
            Assert.Equal(new[] { "Language 2", "DistanceUnit 1", "TemperatureUnit 1", "DateFormat dd. MM. yyyy", "GoingDown" }, raised);
        }

        /// <summary>
        /// The exit sequence of the application: what it writes is read back by the next Init.
        /// </summary>
        [Fact]
        public void SavedLayoutAndSettingsAreReadBack()
        {
            string path = CopyShipped("config.xml");
            myConfig.Init(path);
            myConfig.Language = 2;
            myConfig.DistanceUnit = 1;
            myConfig.DateFormat = "M / d / yyyy";
            myConfig.DBPath = Path.Combine(myFolder, "diary.ixtezo");
            myConfig.LastUpdateCheck = new DateTime(2010, 12, 1);
            myConfig.PluginConfig["MainPluginBottomHeight"] = "120.5";
            myConfig.MainPluginEditConfig["Running"] = new List<string> { "Cadence", "Weather" };

            // BeforeGoingDown, then PrepareSaveLayout, then layout edits, then FinishSaveLayout:
            // the order the test follows for the exit sequence.
            myConfig.BeforeGoingDown();
            myConfig.PrepareSaveLayout();
            XmlDocument doc = myConfig.ConfigXml;
            // Nodes are created by ConfigXml itself; an XmlDocument will not accept nodes created
            // by another document without importing them.
            XmlElement grid = doc.CreateElement("Grid");
            grid.SetAttribute("Orientation", "Horizontal");
            grid.SetAttribute("Division", "0.5");
            foreach (string id in new[] { "eLanvoVex", "MainPlugin" })
            {
                XmlElement modul = doc.CreateElement("Modul");
                modul.SetAttribute("Id", id);
                grid.AppendChild(modul);
            }
            myConfig.TopXmlGrid = grid;
            myConfig.WindowPositionLeft = 10.5;
            myConfig.WindowPositionTop = 20;
            myConfig.WindowPositionWidth = 800;
            myConfig.WindowPositionHeight = 600.25;
            myConfig.FinishSaveLayout();
            // Resetting before the second Init means the 2 asserted below can only come from the
            // file, not from the value still held in memory.
            myConfig.Language = 0;

            myConfig.Init(path);

            Assert.False(myConfig.ErrorStatus, myConfig.ErrorDescription);
            Assert.Equal(2, myConfig.Language);
            Assert.Equal(1, myConfig.DistanceUnit);
            Assert.Equal("M / d / yyyy", myConfig.DateFormat);
            Assert.Equal(Path.Combine(myFolder, "diary.ixtezo"), myConfig.DBPath);
            Assert.Equal(new DateTime(2010, 12, 1), myConfig.LastUpdateCheck);
            Assert.Equal("120.5", myConfig.PluginConfig["MainPluginBottomHeight"]);
            Assert.Equal(new[] { "Cadence", "Weather" }, myConfig.MainPluginEditConfig["Running"]);
            // Three entries: the edited Running list replaced the old one and the other two sports
            // were kept, so setting an entry added nothing.
            Assert.Equal(3, myConfig.MainPluginEditConfig.Count);
            Assert.Equal("Horizontal", myConfig.TopXmlGrid.Attributes["Orientation"].Value);
            Assert.Equal("0.5", myConfig.TopXmlGrid.Attributes["Division"].Value);
            Assert.Equal("eLanvoVex", myConfig.TopXmlGrid.ChildNodes[0].Attributes["Id"].Value);
            Assert.Equal("MainPlugin", myConfig.TopXmlGrid.ChildNodes[1].Attributes["Id"].Value);
            // The fractional values 10.5 and 600.25 check that doubles come back from the file
            // without rounding.
            Assert.Equal(10.5, myConfig.WindowPositionLeft);
            Assert.Equal(20, myConfig.WindowPositionTop);
            Assert.Equal(800, myConfig.WindowPositionWidth);
            Assert.Equal(600.25, myConfig.WindowPositionHeight);
            myConfig.Language = 0;
        }

        [Fact]
        public void BrokenMissingOrIncompleteFileSetsErrorStatus()
        {
            string broken = Path.Combine(myFolder, "broken.xml");
            // The root element is never closed, so the XML cannot be parsed.
            File.WriteAllText(broken, "<Configuration><Language>0</Language>");
            myConfig.Init(broken);
            Assert.True(myConfig.ErrorStatus);
            // The error description must name the file that failed.
            Assert.Contains(broken, myConfig.ErrorDescription);

            // A valid file clears the error of an earlier Init.
            myConfig.Init(CopyShipped("config.xml"));
            // Shows that Init clears ErrorStatus from the earlier broken load.
            Assert.False(myConfig.ErrorStatus);

            string missing = Path.Combine(myFolder, "missing.xml");
            myConfig.Init(missing);
            Assert.True(myConfig.ErrorStatus);
            Assert.Contains(missing, myConfig.ErrorDescription);

            XmlDocument noLayout = new XmlDocument();
            noLayout.Load(Path.Combine(ProgramSource, "config.xml"));
            // RemoveAll strips every child and attribute of Layout, so the file stays well-formed
            // XML but has no layout, and Init must still flag it.
            noLayout.DocumentElement["Layout"].RemoveAll();
            string noLayoutPath = Path.Combine(myFolder, "nolayout.xml");
            noLayout.Save(noLayoutPath);
            myConfig.Init(noLayoutPath);
            Assert.True(myConfig.ErrorStatus);
        }

        [Fact]
        public void PluginThatCannotBeCreatedSetsErrorStatus()
        {
            string path = CopyShipped("config.xml");
            XmlDocument doc = new XmlDocument();
            doc.Load(path);
            ((XmlElement)doc.DocumentElement["Plugins"].FirstChild).SetAttribute("Assembly", "eNoSuchPlugin");
            doc.Save(path);
            myConfig.Init(path);
            // Init alone reports no error, so the assembly is only needed once InitPlugins runs.
            Assert.False(myConfig.ErrorStatus);

            myConfig.InitPlugins();

            Assert.True(myConfig.ErrorStatus);
            // The description must name LanvoVex.LanvoVexPlugin, and the failed plugin must not
            // remain in Plugins.
            Assert.Contains("LanvoVex.LanvoVexPlugin", myConfig.ErrorDescription);
            Assert.Empty(myConfig.Plugins);
        }
        #endregion

        #region data
        [Fact]
        public void ShippedDemoFileLoadsFully()
        {
            LoadDemo();

            Assert.Equal(8, myDB.Records.Count);
            Assert.Contains(myDB.Records, record => record.SportType == SelnodexSportType.Running);
            Assert.Contains(myDB.Records, record => record.SportType == SelnodexSportType.RoadCycling);
            Assert.Contains(myDB.Records, record => record.SportType == SelnodexSportType.MountainBikeCycling);
            // The demo file leaves the program in trial mode without flagging a refused key.
            Assert.True(myDB.Trial);
            Assert.False(myDB.InvalidKey);
            SpordiaPlanningValues values = new SpordiaPlanningValues();
            // The month totals over a 31-day range: 124000, 248000 and 93000 per sport.
            myDB.GetPlanning(new DateTime(2010, 12, 1), new DateTime(2010, 12, 31), ref values);
            Assert.Equal(124000, values.RunningPlan, 6);
            Assert.Equal(248000, values.RoadCyclingPlan, 6);
            Assert.Equal(93000, values.MountainBikeCyclingPlan, 6);
            // A month plan is spread evenly over its days.
            myDB.GetPlanning(new DateTime(2010, 12, 24), new DateTime(2010, 12, 24), ref values);
            Assert.Equal(4000, values.RunningPlan, 6);
        }

        [Fact]
        public void OperationsRaiseTheirEvents()
        {
            LoadDemo();
            List<string> raised = new List<string>();
            // Reads Count when the event fires, so each entry shows the count after the change.
            EventHandler count = (sender, e) => raised.Add("RecordCount " + myDB.Records.Count);
            EventHandler sorting = (sender, e) => raised.Add("Sorting");
            EventHandler planning = (sender, e) => raised.Add("Planning");
            myDB.RecordCountChanged += count;
            myDB.SortingChanged += sorting;
            myDB.PlanningChanged += planning;
            try
            {
                SpordiaRecord record = new SpordiaRecord();
                record.TrainingDate = DateTime.Today;
                myDB.InsertRecord(0, record);
                myDB.DeleteRecord(0);
                myDB.Records[1].Selected = true;
                myDB.Records[2].Selected = true;
                // Two records are selected, so 8 drops to 6 with a single RecordCountChanged
                // rather than one per record.
                myDB.DeleteSelectedRecords();
                myDB.SortRecords(2);
                myDB.SetPlanning(new DateTime(2011, 2, 1), new DateTime(2011, 2, 28), 56000, SelnodexSportType.Running);
            }
            finally
            {
                myDB.RecordCountChanged -= count;
                myDB.SortingChanged -= sorting;
                myDB.PlanningChanged -= planning;
            }

            // Insert 8→9, delete 9→8, delete selected 8→6, then one Sorting and one Planning.
            Assert.Equal(new[] { "RecordCount 9", "RecordCount 8", "RecordCount 6", "Sorting", "Planning" }, raised);
        }

        [Fact]
        public void RecordSettersRaiseWithTheirIndexUnlessIgnored()
        {
            LoadDemo();
            List<string> raised = new List<string>();
            // Data events carry the record's position in Records and which entry changed.
            EventHandler<SpordiaDataChangedEventArgs> data = (sender, e) => raised.Add("Data " + e.Index + " " + e.DataEntry);
            EventHandler<SpordiaDataChangedEventArgs> filter = (sender, e) => raised.Add("Filter " + e.Index);
            EventHandler<SpordiaDataChangedEventArgs> selection = (sender, e) => raised.Add("Selection " + e.Index);
            myDB.DataChanged += data;
            myDB.FilterChanged += filter;
            myDB.SelectionChanged += selection;
            try
            {
                myDB.Records[3].TrainingLength = 5000;
                // Changing the date reports CalcTrainingStartTime, not a date entry.
                myDB.Records[2].TrainingDate = new DateTime(2010, 12, 5, 8, 0, 0);
                myDB.Records[4].SetTrainingHeartRate(120, 150);
                myDB.Records[1].Filtered = true;
                myDB.Records[5].Selected = true;

                // While the Ignore flags are set, the per-record Filtered and Selected changes
                // below raise nothing.
                myDB.IgnoreFilterChanged = true;
                myDB.IgnoreSelectionChanged = true;
                myDB.Records[1].Filtered = false;
                myDB.Records[5].Selected = false;
                myDB.IgnoreFilterChanged = false;
                myDB.IgnoreSelectionChanged = false;
                // Each Fire call raises one event with Index -1, not tied to any one record.
                myDB.FireFilterChanged();
                myDB.FireSelectionChanged();

                // A record that is not in Records raises nothing.
                new SpordiaRecord().TrainingLength = 1000;
            }
            finally
            {
                myDB.DataChanged -= data;
                myDB.FilterChanged -= filter;
                myDB.SelectionChanged -= selection;
            }

            // Seven entries; the record outside Records adds none.
            Assert.Equal(new[] { "Data 3 " + SpordiaDataEntryEnum.TrainingLength, "Data 2 " + SpordiaDataEntryEnum.CalcTrainingStartTime, "Data 4 " + SpordiaDataEntryEnum.TrainingHeartRate, "Filter 1", "Selection 5", "Filter -1", "Selection -1" }, raised);
        }

        [Fact]
        public void SortOrdersByTheKeyItsSignSaysAndKeepsFlags()
        {
            LoadDemo();
            myDB.Records[0].Selected = true;
            // Keeps the record object so its flag can be checked after sorting moves it.
            SpordiaRecord selected = myDB.Records[0];

            // A negative key sorts ascending, here by TrainingLength.
            myDB.SortRecords(-4);
            for (int i = 1; i < myDB.Records.Count; i++)
            {
                Assert.True(myDB.Records[i - 1].TrainingLength <= myDB.Records[i].TrainingLength);
            }
            // The Selected flag stays with the record object wherever the sort puts it.
            Assert.True(selected.Selected);

            // A positive key sorts descending, here by TrainingDate.
            myDB.SortRecords(2);
            for (int i = 1; i < myDB.Records.Count; i++)
            {
                Assert.True(myDB.Records[i - 1].TrainingDate >= myDB.Records[i].TrainingDate);
            }

            // Speed: 92 km in 3:05 is the fastest of the demo trainings.
            myDB.SortRecords(6);
            Assert.Equal("Club ride", myDB.Records[0].TrainingName);
            myDB.SortRecords(-1);
            // Key -1 puts a RoadCycling record first and a Running record last.
            Assert.Equal(SelnodexSportType.RoadCycling, myDB.Records[0].SportType);
            Assert.Equal(SelnodexSportType.Running, myDB.Records[myDB.Records.Count - 1].SportType);
        }

        [Fact]
        public void SavedRecordsAndPlansAreLoadedBack()
        {
            LoadDemo();
            myDB.Records[0].TrainingName = "Saved run";
            myDB.Records[0].SetTrainingTemperature(-2.5, 1);
            myDB.Records[0].TrainingTime = new TimeSpan(1, 2, 3);
            myDB.Records[0].Filtered = true;
            // A one-week RoadCycling plan of 70000, saved with the records.
            myDB.SetPlanning(new DateTime(2011, 1, 4), new DateTime(2011, 1, 10), 70000, SelnodexSportType.RoadCycling);
            string path = Path.Combine(myFolder, "saved.ixtezo");
            string message;

            Assert.True(myDB.SaveData(path, out message), message);
            // Changing memory after the save makes every assertion below depend on what LoadData
            // reads from the file.
            myDB.DeleteRecord(0);
            myDB.SetPlanning(new DateTime(2010, 11, 1), new DateTime(2010, 12, 31), 0, SelnodexSportType.Running);
            Assert.True(myDB.LoadData(path, true, out message), message);

            Assert.Equal(8, myDB.Records.Count);
            SpordiaRecord record = myDB.Records[0];
            Assert.Equal("Saved run", record.TrainingName);
            Assert.Equal(-2.5, record.TrainingTemperatureStart);
            Assert.Equal(1, record.TrainingTemperatureEnd);
            Assert.Equal(new TimeSpan(1, 2, 3), record.TrainingTime);
            Assert.True(record.Filtered);
            // Fields that were not edited, such as the date and heart rates 148 and -1, come
            // through unchanged.
            Assert.Equal(new DateTime(2010, 12, 13, 9, 30, 0), record.TrainingDate);
            Assert.Equal(148, record.TrainingHeartRateStart);
            Assert.Equal(-1, record.TrainingHeartRateEnd);
            SpordiaPlanningValues values = new SpordiaPlanningValues();
            myDB.GetPlanning(new DateTime(2011, 1, 4), new DateTime(2011, 1, 10), ref values);
            Assert.Equal(70000, values.RoadCyclingPlan, 6);
            // Running was not planned for that week, so its value is 7 of 31 days of the 140000
            // month plan from the demo data, about 31612.9.
            Assert.Equal(140000.0 * 7 / 31, values.RunningPlan, 6);
            myDB.GetPlanning(new DateTime(2010, 11, 1), new DateTime(2010, 11, 30), ref values);
            // The Running plan zeroed before loading is back at 120000, so loading replaced the
            // plans in memory.
            Assert.Equal(120000, values.RunningPlan, 6);
            Assert.Equal(300000, values.RoadCyclingPlan, 6);
        }

        [Fact]
        public void MissingNameCreatesAnEmptyFileAndBrokenFileKeepsTheRecords()
        {
            LoadDemo();
            string path = Path.Combine(myFolder, "new.ixtezo");
            string message;

            // A name with no file creates an empty file and empties Records.
            Assert.True(myDB.LoadData(path, false, out message), message);
            Assert.True(File.Exists(path));
            Assert.Empty(myDB.Records);
            // Loading the just-created empty file succeeds as well.
            Assert.True(myDB.LoadData(path, false, out message), message);
            Assert.Empty(myDB.Records);

            LoadDemo();
            string unwritable = Path.Combine(myFolder, "no-such-folder", "new.ixtezo");
            // The folder does not exist, so the file cannot be created; the load fails, names the
            // path and keeps the 8 records.
            Assert.False(myDB.LoadData(unwritable, false, out message));
            Assert.Contains(unwritable, message);
            Assert.Equal(8, myDB.Records.Count);

            string broken = Path.Combine(myFolder, "broken.ixtezo");
            // The record's Date cannot be read as a date.
            File.WriteAllText(broken, "<SpordiaData><ActivationKey/><Records><Record Date=\"yesterday\"/></Records><Plans/></SpordiaData>");
            Assert.False(myDB.LoadData(broken, false, out message));
            Assert.Contains(broken, message);
            // A failed load leaves the previously loaded records untouched.
            Assert.Equal(8, myDB.Records.Count);
        }
        #endregion

        #region licence
        [Fact]
        public void EnteredKeyIsRefusedSoTrialStays()
        {
            LoadDemo();
            // PocitacID must be filled once data has been loaded.
            Assert.False(string.IsNullOrEmpty(myDB.PocitacID));

            myDB.ActivationKey = "ABCD-EFGH-1234-5678";

            Assert.True(myDB.Trial);
            // The refused key is still kept as entered.
            Assert.Equal("ABCD-EFGH-1234-5678", myDB.ActivationKey);
        }

        [Fact]
        public void StoredKeyRefusedGivesInvalidKey()
        {
            LoadDemo();
            myDB.ActivationKey = "ABCD-EFGH-1234-5678";
            string path = Path.Combine(myFolder, "keyed.ixtezo");
            string message;
            // The entered key is written into the saved file.
            Assert.True(myDB.SaveData(path, out message), message);

            Assert.True(myDB.LoadData(path, false, out message), message);

            // A stored key that is refused sets InvalidKey but keeps the key and trial mode.
            Assert.True(myDB.InvalidKey);
            Assert.True(myDB.Trial);
            Assert.Equal("ABCD-EFGH-1234-5678", myDB.ActivationKey);
            // A file without a stored key is not an invalid key.
            LoadDemo();
            // InvalidKey is worked out again on each load, so the demo file clears it.
            Assert.False(myDB.InvalidKey);
        }
        #endregion
    }
}
