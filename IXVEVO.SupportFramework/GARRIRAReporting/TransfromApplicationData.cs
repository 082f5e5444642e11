using System;

namespace IXVEVO.SupportFramework.GARRIRAReporting
{
    /// <summary>
    /// Collects one application's run details. The five string arrays start with ten slots each and
    /// grow on demand through the add methods.
    /// </summary>
    class TransfromApplicationData
    {
        private string resourceName;
        private Version resrouceVersion;

        /// <summary>
        /// LaunchPoint, Type and Result start at -1 instead of 0, so a value never assigned can be
        /// told apart from 0.
        /// </summary>
        private int launchPoint = -1;

        private int type = -1;

        private int result = -1;
        

        private string duration;
        internal string[] buttonClicks = new string[10];
        internal string[] diagResults = new string[10];
        internal string[] errorCodes = new string[10];
        internal string[] deviceProperties = new string[10];
        internal string[] debugProperties = new string[10];

        /// <summary>
        /// Creates an array of the same element type and copies the first min(old, new) elements. A
        /// smaller size drops the tail, and a larger one leaves the new slots at their default.
        /// </summary>
        public System.Array ResizeArray(System.Array oldArray, int newSize)
        {
            int oldSize = oldArray.Length;
            Type elementType = oldArray.GetType().GetElementType();
            Array newArray = Array.CreateInstance(elementType, newSize);
            int preserveLength = System.Math.Min(oldSize, newSize);
            if (preserveLength > 0)
                Array.Copy(oldArray, newArray, preserveLength);

            return newArray;
        }

        public string ApplicationName
        {
            get
            {
                return resourceName;
            }

            set
            {
                resourceName = value;
            }
        }

        public Version ApplicationVersion
        {
            get
            {
                return resrouceVersion;
            }

            set
            {
                resrouceVersion = value;
            }
        }
       

        public int LaunchPoint
        {
            get
            {
                return launchPoint;
            }

            set
            {
                launchPoint = value;
            }
        }

        public int Type
        {
            get
            {
                return type;
            }

            set
            {
                type = value;
            }
        }


        public int Result
        {
            get
            {
                return result;
            }

            set
            {
                result = value;
            }
        }
       

        public string Duration
        {
            get
            {
                return duration;
            }

            set
            {
                duration = value;
            }
        }


       
        public void addButton(int index, string value)
        {

            // The array grows at most once per call, to (Length - 1) * 2, so ten slots become 18
            // and indexes 10 to 17 then fit. Writing an index again overwrites it, and unwritten
            // slots stay null.
            if (index > buttonClicks.Length - 1)
            {
                buttonClicks = (string[])ResizeArray(buttonClicks, (((buttonClicks.Length - 1) * 2)));
            }

            buttonClicks[index] = value;
        }

        /// <summary>
        /// Uses the same growth rule as addButton.
        /// </summary>
        public void addDiagResult(int index, string value)
        {
            {
                if (index > diagResults.Length - 1)
                {
                    diagResults = (string[])ResizeArray(diagResults, (((diagResults.Length - 1) * 2)));
                }

                diagResults[index] = value;
            }
        }

        public void addErrorCode(int index, string value)
        {
            {
                if (index > errorCodes.Length - 1)
                {
                    errorCodes = (string[])ResizeArray(errorCodes, (((errorCodes.Length - 1) * 2)));
                }

                errorCodes[index] = value;
            }
        }

        public void addDeviceProperty(int index, string value)
        {
            {
                if (index > deviceProperties.Length - 1)
                {
                    deviceProperties = (string[])ResizeArray(deviceProperties, (((deviceProperties.Length - 1) * 2)));
                }

                deviceProperties[index] = value;
            }
        }

        public void addDebugProperty(int index, string value)
        {
            {
                if (index > debugProperties.Length - 1)
                {
                    debugProperties = (string[])ResizeArray(debugProperties, (((debugProperties.Length - 1) * 2)));
                }

                debugProperties[index] = value;
            }
        }



    }
}
