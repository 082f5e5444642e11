namespace IXVEVO.ActiveSupportLibrary
{
    using System;

    /// <summary>
    /// Plain string holder for one health check issue. No setter validates its value, and a field
    /// stays null until it is assigned.
    /// </summary>
    [Serializable]
    public class HCResultsBase
    {
        private string _Guid;
        private string _Status;
        private string _QA;
        private string _UrlResult;
        private string _Symptom;
        /// <summary>
        /// Holds the raw text of the timestamp attribute of FREEINFO/PERSISTANT. It stays null when
        /// the issue has no such node.
        /// </summary>
        private string _Persistant;
        private string _Severity;
        private string _HealthCheckCategory;
        private string _AdditionalInfo;
        private string _spId;
        private string _spName;
        private string _spVersion;
        private string _spType;
        private string _spSPName;
        private string _spSSM;
        private string _spSSMFtp;
        private string _spWinFtp;
        private string _spFloppyFtp;
        private string _apInfoUrl;

        public string Guid
        {
            get
            {
                return this._Guid;
            }
            set
            {
                this._Guid = value;
            }
        }

        /// <summary>
        /// Holds the STATUS text from HealthCheckAC.xml as it was read. The loader keeps only
        /// issues whose status is "Detected".
        /// </summary>
        public string Status
        {
            get
            {
                return this._Status;
            }
            set
            {
                this._Status = value;
            }
        }

        public string QA
        {
            get
            {
                return this._QA;
            }
            set
            {
                this._QA = value;
            }
        }

        public string UrlResult
        {
            get
            {
                return this._UrlResult;
            }
            set
            {
                this._UrlResult = value;
            }
        }

        public string Symptom
        {
            get
            {
                return this._Symptom;
            }
            set
            {
                this._Symptom = value;
            }
        }

        public string Persistant
        {
            get
            {
                return this._Persistant;
            }
            set
            {
                this._Persistant = value;
            }
        }

        /// <summary>
        /// The loader sets this only to "Recommended" or "Critical".
        /// </summary>
        public string Severity
        {
            get
            {
                return this._Severity;
            }
            set
            {
                this._Severity = value;
            }
        }

        /// <summary>
        /// The loader falls back to "Updates" when the issue has no FREEINFO/CATEGORY.
        /// </summary>
        public string HealthCheckCategory
        {
            get
            {
                return this._HealthCheckCategory;
            }
            set
            {
                this._HealthCheckCategory = value;
            }
        }

        /// <summary>
        /// When a FREEINFO/TYPE node exists, this is its type and version joined by a newline, e.g.
        /// "SP\n2". Otherwise it is "".
        /// </summary>
        public string AdditionalInfo
        {
            get
            {
                return this._AdditionalInfo;
            }
            set
            {
                this._AdditionalInfo = value;
            }
        }

        /// <summary>
        /// The sp* fields come from attributes of FREEINFO/TYPE. They are set to "" rather than
        /// left null when that node is absent.
        /// </summary>
        public string spId
        {
            get
            {
                return this._spId;
            }
            set
            {
                this._spId = value;
            }
        }

        public string spName
        {
            get
            {
                return this._spName;
            }
            set
            {
                this._spName = value;
            }
        }

        public string spVersion
        {
            get
            {
                return this._spVersion;
            }
            set
            {
                this._spVersion = value;
            }
        }

        public string spType
        {
            get
            {
                return this._spType;
            }
            set
            {
                this._spType = value;
            }
        }

        public string spSPName
        {
            get
            {
                return this._spSPName;
            }
            set
            {
                this._spSPName = value;
            }
        }

        public string spSSM
        {
            get
            {
                return this._spSSM;
            }
            set
            {
                this._spSSM = value;
            }
        }

        public string spSSMFtp
        {
            get
            {
                return this._spSSMFtp;
            }
            set
            {
                this._spSSMFtp = value;
            }
        }

        public string spWinFtp
        {
            get
            {
                return this._spWinFtp;
            }
            set
            {
                this._spWinFtp = value;
            }
        }

        public string spFloppyFtp
        {
            get
            {
                return this._spFloppyFtp;
            }
            set
            {
                this._spFloppyFtp = value;
            }
        }

        /// <summary>
        /// Holds the SOLUTION text from the issue's localized guid file.
        /// </summary>
        public string apInfoUrl
        {
            get
            {
                return this._apInfoUrl;
            }
            set
            {
                this._apInfoUrl = value;
            }
        }
    }
}
