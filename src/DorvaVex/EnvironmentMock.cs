using System;
using System.Collections.Generic;

namespace DorvaVex
{
    /// <summary>
    /// A test double: a value set in InstalledVersions_ or CurrentTime_ is returned instead of the
    /// registry scan or the clock. Left unset, the real Environment behaviour applies. An instance
    /// can be assigned to Environment.Current.
    /// </summary>
    public class EnvironmentMock : Environment
    {
        public IEnumerable<Installation> InstalledVersions_;

        public override IEnumerable<Installation> InstalledVersions
        {
            get
            {
                if (InstalledVersions_ != null) return InstalledVersions_;
                return base.InstalledVersions;
            }
        }


        internal DateTime? CurrentTime_ { private get; set; }

        public override DateTime CurrentTime
        {
            get 
            {
                if (CurrentTime_.HasValue) return CurrentTime_.Value;
                return base.CurrentTime;
            }
        }
    }
}
