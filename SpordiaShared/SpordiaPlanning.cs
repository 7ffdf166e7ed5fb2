using System;

using FenviNix;

namespace SpordiaDBManager
{
    /// <summary>
    /// Planned distance of each sport, in metres.
    /// </summary>
    public class SpordiaPlanningValues
    {
        private double myRunningPlan;
        private double myRoadCyclingPlan;
        private double myMountainBikeCyclingPlan;

        public SpordiaPlanningValues()
        {
        }

        public double RunningPlan
        {
            get { return myRunningPlan; }
            set { myRunningPlan = value; }
        }

        public double RoadCyclingPlan
        {
            get { return myRoadCyclingPlan; }
            set { myRoadCyclingPlan = value; }
        }

        public double MountainBikeCyclingPlan
        {
            get { return myMountainBikeCyclingPlan; }
            set { myMountainBikeCyclingPlan = value; }
        }

        /// <summary>
        /// The plan of one sport; 0 for a sport that is not planned.
        /// </summary>
        public double GetPlan(SelnodexSportType sportType_in)
        {
            switch (sportType_in)
            {
                case SelnodexSportType.Running:
                    return myRunningPlan;
                case SelnodexSportType.RoadCycling:
                    return myRoadCyclingPlan;
                case SelnodexSportType.MountainBikeCycling:
                    return myMountainBikeCyclingPlan;
            }
            return 0;
        }

        /// <summary>
        /// Adds the plans of values_in to these.
        /// </summary>
        public void AddPlan(SpordiaPlanningValues values_in)
        {
            myRunningPlan += values_in.RunningPlan;
            myRoadCyclingPlan += values_in.RoadCyclingPlan;
            myMountainBikeCyclingPlan += values_in.MountainBikeCyclingPlan;
        }
    }

    /// <summary>
    /// A period (month, week or day) with its plans.
    /// </summary>
    public class SpordiaPlanningPeriod
    {
        private DateTime myStartDate;
        private DateTime myEndDate;
        private SpordiaPlanningValues myValues = new SpordiaPlanningValues();

        public SpordiaPlanningPeriod()
        {
        }

        public DateTime StartDate
        {
            get { return myStartDate; }
            set { myStartDate = value; }
        }

        /// <summary>
        /// The last day of the period.
        /// </summary>
        public DateTime EndDate
        {
            get { return myEndDate; }
            set { myEndDate = value; }
        }

        public double GetPlan(SelnodexSportType sportType_in)
        {
            return myValues.GetPlan(sportType_in);
        }

        /// <summary>
        /// Copies the plans of values_in.
        /// </summary>
        public void SetPlan(SpordiaPlanningValues values_in)
        {
            myValues.RunningPlan = values_in.RunningPlan;
            myValues.RoadCyclingPlan = values_in.RoadCyclingPlan;
            myValues.MountainBikeCyclingPlan = values_in.MountainBikeCyclingPlan;
        }
    }
}
