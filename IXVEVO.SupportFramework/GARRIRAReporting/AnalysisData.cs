using System;

namespace IXVEVO.SupportFramework.GARRIRAReporting
{
    /// <summary>
    /// Holds one analysis record. Type stays null until set. Every int field starts at -1, so a
    /// step that was never assigned can be told apart from one set to 0.
    /// </summary>
    public class AnalysisData
    {
        private string type;

        public string Type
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

        private int server=-1;

        public int Server
        {
            get
            {
                return server;
            }

            set
            {
                server = value;
            }

        }

        private int download=-1;

        public int Download
        {
            get
            {
                return download;
            }

            set
            {
                download = value;
            }
        }

        private int gather=-1;

        public int Gather
        {
            get
            {
                return gather;
            }

            set
            {
                gather = value;
            }
        }

        private int analyze = -1;

        public int Analyze
        {
            get
            {
                return analyze;
            }

            set
            {
                analyze = value;
            }
        }

        private int report = -1;

        public int Report
        {
            get
            {
                return report;
            }

            set
            {
                report = value;
            }
        }

        /// <summary>
        /// Uses the same -1 default as the other counters. The setter stores any value unchanged.
        /// </summary>
        private int volumn = -1;

        public int Volumn
        {
            get
            {
                return volumn;
            }

            set
            {
                volumn = value;
            }
        }
    }
}
