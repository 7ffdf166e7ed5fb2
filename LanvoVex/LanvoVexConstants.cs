namespace LanvoVex
{
    /// <summary>
    /// Values of the configured language: 0 and 1 are the American and British English, 2 is
    /// Slovak.
    /// </summary>
    static class SpordiaLanguage
    {
        public const int English = 0;
        public const int BritishEnglish = 1;
        public const int Slovak = 2;
    }

    /// <summary>
    /// States of the planning column animation: 0 hidden, 1 showing, 2 shown, 3 hiding. The
    /// column starts hidden, so Hiding names the hidden start state 0.
    /// </summary>
    static class AnimationState
    {
        public const int Hiding = 0;
    }

    /// <summary>
    /// Button handler states: 1 shows the first image set, 2 the second.
    /// </summary>
    static class ButtonState
    {
        public const double Enabled = 1.0;
        public const double Enabled2 = 2.0;
    }

    /// <summary>
    /// Graph time periods as stored in myGraphTimePeriod: 1 days, 2 weeks, 3 months.
    /// </summary>
    enum eSSTimePeriods
    {
        Annual = 1,
        Monthly = 2,
        Range = 3
    }

    /// <summary>
    /// Graph types as stored in myGraphType: 1 distance, 2 time, 3 speed, 4 number of trainings.
    /// </summary>
    enum eSSStatisticType
    {
        Distance = 1,
        Time = 2,
        VAM = 3,
        Trainings = 4
    }
}
