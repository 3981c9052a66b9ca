/*
 * Names the EHR component an assembly belongs to, for display (for example in the licence list).
 */
using System;

namespace FENLEVEL.VC.Common.Util
{
    [AttributeUsage(AttributeTargets.Assembly)]
    public class EhrComponentAttribute : Attribute
    {
        public EhrComponentAttribute(string componentName)
        {
            ComponentName = componentName;
        }

        public string ComponentName { get; }
    }
}
