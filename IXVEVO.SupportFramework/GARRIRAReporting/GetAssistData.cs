namespace IXVEVO.SupportFramework.GARRIRAReporting
{
    /// <summary>
    /// Plain holder for assistance request values, with no validation. Unset ints read as 0 and
    /// unset strings as null, so 0 cannot be told apart from never set.
    /// </summary>
    public class GetAssistData
    {
        private int newRequest;

        private string contact;

        private string duration;

        private int category;

        private int timeframe;

        private string problem;

        private int analysis;

        public int NewRequest
        {
            get
            {
                return newRequest;
            }

            set
            {
                newRequest = value;
            }
        }

        public string Contact
        {
            get
            {
                return contact;
            }

            set
            {
                contact = value;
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

        public int Category
        {
            get
            {
                return category;
            }

            set
            {
                category = value;
            }
        }

        public int Timeframe
        {
            get
            {
                return timeframe;
            }

            set
            {
                timeframe = value;
            }
        }

        public string Problem
        {
            get
            {
                return problem;
            }

            set
            {
                problem = value;
            }
        }

        public int Analysis
        {
            get
            {
                return analysis;
            }

            set
            {
                analysis = value;
            }
        }

    }
}
