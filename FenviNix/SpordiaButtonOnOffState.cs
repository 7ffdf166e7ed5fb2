namespace FenviNix
{
    /// <summary>
    /// Values of a two-state button. ON and OFF are the ButtonState values of
    /// SelnodexButtonHandler (1 uses the first picture set, 2 the "2" set). NONE is the UserValue
    /// of a handler whose clicks carry no value.
    /// </summary>
    public static class SpordiaButtonOnOffState
    {
        public const double NONE = 0.0;
        public const double ON = 1.0;
        public const double OFF = 2.0;
    }
}
