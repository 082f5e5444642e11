using System;

namespace IXVEVO.SupportFramework.GARRIRAReporting
{
    /// <summary>
    /// Holds one action's report fields. Every int field starts at -1 rather than 0, so a field
    /// that was never assigned can be told apart from one set to 0. GUID, Name and Softpaq stay
    /// null until set.
    /// </summary>
    public class ActionData
    {

        private string guid;

        private string name;

        private int type = -1;

        private int importance = -1;

        private int source = -1;

        private string softpaq;

        private int status = -1;

        private int result = -1;

        private int result2 = -1;

        public string GUID
        {
            get
            {
                return guid;
            }

            set
            {
                guid = value;
            }
        }

        public string Name
        {
            get
            {
                return name;
            }

            set
            {
                name = value;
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

        public int Importance
        {
            get
            {
                return importance;
            }

            set
            {
                importance = value;
            }
        }

        public int Source
        {
            get
            {
                return source;
            }

            set
            {
                source = value;
            }
        }

        public string Softpaq
        {
            get
            {
                return softpaq;
            }

            set
            {
                softpaq = value;
            }
        }


        public int Status
        {
            get
            {
                return status;
            }

            set
            {
                status = value;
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

        public int Result2
        {
            get
            {
                return result2;
            }

            set
            {
                result2 = value;
            }
        }

        /// <summary>
        /// Mode and Auto follow the same rule: they stay -1 until a caller assigns a value. The
        /// setters store any int without checking it.
        /// </summary>
        private int mode = -1;

        public int Mode
        {
            get
            {
                return mode;
            }

            set
            {
                mode = value;
            }
        }

        private int auto = -1;

        public int Auto
        {
            get
            {
                return auto;
            }

            set
            {
                auto = value;
            }
        }

    }
}
