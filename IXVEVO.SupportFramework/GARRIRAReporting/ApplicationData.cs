using System.Collections.Generic;
namespace IXVEVO.SupportFramework.GARRIRAReporting
{
    /// <summary>
    /// Collects _Property entries in insertion order. Duplicates and nulls are kept as given.
    /// </summary>
    public class ApplicationData
    {
        internal List<_Property> properties = new List<_Property>();

        public void addProperty(_Property prop)
        {
            properties.Add(prop);
        }
    }
}
