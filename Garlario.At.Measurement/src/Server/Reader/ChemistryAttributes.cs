using System;

namespace Garlario.At.Measurement.Server.Reader
{
    /// <summary>
    /// When a chemistry action step runs relative to the measurement.
    /// </summary>
    public enum ActionRunOrder
    {
        PreRun,
        Run,
        PostRun
    }

    /// <summary>
    /// Marks an action class as the server action of a chemistry module item.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class ChemistryModuleActionAttribute : Attribute
    {
        private readonly Type m_oScriptType;
        private readonly string m_sName;

        public ChemistryModuleActionAttribute(Type scriptType, string sName)
        {
            m_oScriptType = scriptType;
            m_sName = sName;
        }
    }

    /// <summary>
    /// Marks a method of a chemistry action as a step of its run design.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class ChemistryActionRunDesignAttribute : Attribute
    {
        private readonly bool m_bPerWell;
        private readonly bool m_bPerLabel;
        private readonly ActionRunOrder m_eRunOrder;

        public ChemistryActionRunDesignAttribute(bool bPerWell, bool bPerLabel, ActionRunOrder eRunOrder)
        {
            m_bPerWell = bPerWell;
            m_bPerLabel = bPerLabel;
            m_eRunOrder = eRunOrder;
        }
    }
}
