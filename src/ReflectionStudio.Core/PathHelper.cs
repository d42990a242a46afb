/*
 * Gives the folder the program runs from, taken as the current application domain's base
 * directory.
 */
using System;

namespace ReflectionStudio.Core.Helpers
{
    public static class PathHelper
    {
        /// <summary>The program's folder.</summary>
        public static string ApplicationPath
        {
            get { return AppDomain.CurrentDomain.BaseDirectory; }
        }
    }
}
