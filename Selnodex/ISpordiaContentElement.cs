/*
 * Declares what a grid element offers: parent grid, position, drop-window bounds and module
 * insertion.
 */
namespace Selnodex
{
    interface ISpordiaContentElement
    {
        SpordiaGrid ParentGrid { get; set; }
        SpordiaPosition Position { get; set; }
        /// <summary>
        /// Bounds come back through the four ref arguments.
        /// </summary>
        void GetDropWindowPosition(SpordiaPosition position_in, ref double left_out, ref double top_out, ref double width_out, ref double height_out);
        void InsertSpordiaModul(SpordiaModul modul_in, SpordiaPosition position_in, double division_in);
    }
}
