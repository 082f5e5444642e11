using System;
using System.Management;
using System.Media;
using Microsoft.Win32;

namespace IXVEVO.SupportFramework.GARRIRAReporting
{
    /// <summary>
    /// Plain holder: setters store values as given, with no range check or carry, so Minutes may
    /// hold 90 while Hours stays unchanged.
    /// </summary>
    internal class _Duration
    {
        private int hours;
        private int minutes;
        private int seconds;
        private int days;

        public int Days
        {
            get
            {
                return days;
            }

            set
            {
                days = value;
            }
        }

        public int Hours
        {
            get
            {
                return hours;
            }

            set
            {
                hours = value;
            }
        }

        public int Minutes
        {
            get
            {
                return minutes;
            }

            set
            {
                minutes = value;
            }
        }

        public int Seconds
        {
            get
            {
                return seconds;
            }

            set
            {
                seconds = value;
            }
        }
    }

    /// <summary>
    /// As a struct local, every field must be assigned before the value is passed on.
    /// </summary>
    public struct _Property
    {
        public string Value;
        public int Index;
        public string Type;
    }
}
