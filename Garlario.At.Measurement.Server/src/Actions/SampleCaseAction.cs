/*
 * Base for actions that run the children of one sample case in order. Typed Parse first makes sure
 * the case has a plate definition, loading one from a file when it is missing, and then parses the
 * child actions. Run marks the case as active in the run state before running the children. Two
 * static helpers derive the usable height and the well depth from the case's plate definition.
 */
using System;
using System.Collections.Generic;
using Garlario.At.Common;
using Garlario.At.Common.Results;
using Garlario.At.DocumentManagement;
using Garlario.At.Measurement.Common;

namespace Garlario.At.Measurement.Server.Actions
{
    /// <summary>
    /// A samplecase action defines how this samplecase should be used
    /// </summary>
    public abstract class SampleCaseAction : Action, IAction, ISubActionable
    {
        #region Attributes
        protected ActionList m_Actions = new ActionList();
        #endregion

        #region Constructors
        public SampleCaseAction()
        {
        }
        #endregion

        #region Private Methods

        private CycleSampleCase ScriptBase
        {
            get
            {
                return base.ScriptBase as CycleSampleCase;
            }
        }
        #endregion

        #region ISubActionable Members

        public IActionList Actions { get { return m_Actions; } }

        #endregion




         #region IActionist Members

        /// <summary>
        /// Needs a CycleSampleCase script node, because ScriptBase casts to that type and is null
        /// otherwise.
        /// </summary>
        public ValidationMessages Parse(IParseState oParseState, IAction oParsingParent, IAction oParent, Garlario.At.Measurement.Server.IFactory classFactory, Garlario.At.DocumentManagement.CycleSampleCase oScriptBase)
        {
            ValidationMessages messages = base.Parse(oParseState, oParsingParent, oParent, oScriptBase, classFactory);
            #region Fix for missing Plate Definition
            // A missing definition is loaded from "<PlateDefinitionFolder>/<case name>.pdfx".
            if (ScriptBase.PlateDefinition == null)
            {
                Garlario.At.FileManagement.FileHandling fileHandler = new Garlario.At.FileManagement.FileHandling();
                // Example: a case named Plate96 loads "Plate96.pdfx" from the plate definition
                // folder.
                String name = System.IO.Path.Combine(fileHandler.PlateDefinitionFolder, ScriptBase.Name + "." + "pdfx");
                GarlarioFile garlarioPlateDefinitionFile = Garlario.At.FileManagement.FileHandling.Load(name);
                // If the loaded document is not an GarlarioPlateDefinition, the property stays null.
                ScriptBase.PlateDefinition = garlarioPlateDefinitionFile.DocumentContent as GarlarioPlateDefinition;
            }
            #endregion
            // The object overload parses the children, and it also calls base.Parse again.
            messages.AddRange(Parse(oParseState, oParsingParent, oParent, (object)oScriptBase, classFactory));

            return messages;
        }
        #endregion


        public override ValidationMessages Parse(IParseState oParseState, IAction oParsingParent, IAction oParent, object oScriptBase, IFactory classFactory)
        {
            ValidationMessages messages = base.Parse(oParseState, oParsingParent, oParent, oScriptBase, classFactory);
            // Parse all actions
            messages.AddRange(oParseState.ScriptParser.ParseActions(oParseState, this, this, classFactory, ScriptBase.Actions, m_Actions));
            return messages;
        }

        public override int Run(IRunState oState)
        {
            // Set before the children run so that they see this case as the active one.
            oState.ActiveSampleCase = ScriptBase;
            // Throws if PlateDefinition is still null. The number logged is always 1.
            System.Diagnostics.Trace.WriteLine(String.Format("Sample Case {0} Type={1}", 1, ScriptBase.PlateDefinition.Name));
            foreach (Action action in this.Actions)
            {
                action.Run(oState);
            }

            return 0;
        }

        public CycleSampleCase SampleCase
        {
            get
            {
                return ScriptBase;
            }
        }

        public GarlarioPlateDefinition PlateDefinition
        {
            get
            {
                return ScriptBase.PlateDefinition;
            }
        }

        /// <summary>
        /// Only a CyclePlate without a cover uses the bare Height. Covered plates and other case
        /// types use HeightWithCover. Tolerance is added in both cases, for example Height 14 +
        /// HeightTolerance 1 = 15.
        /// </summary>
        public static int GetUsableHeight(CycleSampleCase oCase)
        {
            int iHeight;
            if (Tools.IsInheritedFrom(oCase.GetType(), typeof(CyclePlate)) && (!((CyclePlate)oCase).PlateWithCover))
            {
                    iHeight = oCase.PlateDefinition.RectangleBaseDimensions.Height + oCase.PlateDefinition.RectangleBaseDimensions.HeightTolerance;
            }
            else
            {
                iHeight = oCase.PlateDefinition.RectangleBaseDimensions.HeightWithCover + oCase.PlateDefinition.RectangleBaseDimensions.HeightTolerance;
            }

            return iHeight;
        }

        public static int GetWellDepth(CycleSampleCase oCase)
        {
            return oCase.PlateDefinition.WellBaseDimensions.Z;
        }
    }
}
