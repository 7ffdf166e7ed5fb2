// Stand-in for the program's licence server, which cannot be reached from here. The database
// manager asks it whether an activation key is valid for a computer id. This stand-in refuses
// every key, so the program always stays in trial mode.
using System;

namespace LicenceServer
{
    public static class SpordiaLicenceServer
    {
        /// <summary>
        /// Asks the server whether key_in activates the computer computerId_in. Always false here.
        /// </summary>
        public static bool IsKeyValid(string computerId_in, string key_in)
        {
            return false;
        }
    }
}
