/*
 * Each step the device's toolbox offers is built the way the editor builds it, and the tests check
 * that step's panel, its data, its document node, its validation and its messages. Script turns
 * "key@indent" strings into a StripeList through the fixture's Device. Only after every step is in
 * the list does it create the panels and put them on the fixture's shared Form. The Cases table
 * ties each key to its script, a panel edit, a reader of the compared value and the value expected
 * after the edit. The round-trip test sends that value from the panel into the data, then into the
 * document node, and finally into a step re-created from the node. The other tests check how a
 * script of nodes is nested, the resource texts of errors and warnings, range limits, injection
 * volumes and renaming.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Resources;
using System.Windows.Forms;
using Garlario.At.Common.Controls;
using Garlario.At.DocumentManagement;
using Garlario.At.DocumentManagement.Reader;
using Garlario.At.XFluor.Core;
using Garlario.At.XFluor.Device.ControlFunctions;
using Garlario.At.XFluor.Device.SunriseMini;
using Xunit;

namespace Garlario.At.XFluor.Device.Tests
{
    /// <summary>
    /// The steps the Sunrise Mini device offers, created through the device as the editor creates them:
    /// their panels, the edit of a panel reaching the step's data, the document node of the step and
    /// the step re-created from that node; the validation rules of the steps.
    /// </summary>
    public class StepTests : IClassFixture<DeviceFixture>
    {
        /// <summary>
        /// xUnit gives every test of this class the same fixture instance, which supplies Device,
        /// Form and Reader.
        /// </summary>
        private readonly DeviceFixture m_oFixture;

        public StepTests(DeviceFixture fixture)
        {
            m_oFixture = fixture;
        }

        private XFluorDeviceReaderBase Device
        {
            get { return m_oFixture.Device; }
        }

        /// <summary>
        /// A script of the given steps ("key@indent"), each with its panel shown; the plate panel selects
        /// the standard 96-well plate unless bSelectPlate is false.
        /// </summary>
        private StripeList Script(bool bSelectPlate, params string[] steps)
        {
            // Steps are added at the end of the list, so the list keeps the order of the
            // arguments.
            StripeList list = new StripeList();
            foreach (string step in steps)
            {
                // "idPlateRange@1" splits into "idPlateRange" and "1"; a key without '@' yields
                // one part, and its indent is 0.
                string[] parts = step.Split('@');
                StripeData data = Device.CreateStripeData(parts[0]);
                list.InsertStripe(list.Count, data);
                // The indent is set after the step is inserted; a non-numeric indent makes
                // int.Parse throw.
                data.Indent = parts.Length > 1 ? int.Parse(parts[1]) : 0;
            }
            // This second pass creates the panels only once every step of the script is in the
            // list.
            foreach (StripeData data in list.Items)
            {
                StripesBar panel = data.CreateStripe();
                // Panels are added to the fixture's form and never removed, so the form gathers
                // the panels of every test in the class.
                m_oFixture.Form.Controls.Add(panel);
                // With bSelectPlate false the plate combo box keeps its initial state; the
                // ERR_NoPlate case and the idPlate round trip depend on that.
                if (bSelectPlate && data.StripeKey == "idPlate")
                {
                    Find<ComboBox>(panel, "comboBoxPlates").SelectedIndex = 0;
                }
            }
            // Queued window messages run here, before the caller reads any data.
            Application.DoEvents();
            return list;
        }

        private static T Find<T>(Control panel, string name) where T : Control
        {
            // Child controls are searched at every depth and the first match is taken; no match
            // throws IndexOutOfRangeException, and a control of another type throws
            // InvalidCastException.
            return (T)panel.Controls.Find(name, true)[0];
        }

        /// <summary>
        /// One row of the round-trip test. NodeIsList picks the file node's List instead of its
        /// Root as the input when the step is re-created.
        /// </summary>
        private class StepCase
        {
            public string[] Script;
            public Action<StripesBar> Edit;
            public Func<StripeData, object> Value;
            public object Expected;
            public bool NodeIsList;
        }

        /// <summary>
        /// The toolbox test compares Keys with the order GetStrips returns, so the entries must
        /// stay in that order.
        /// </summary>
        private static readonly Dictionary<string, StepCase> Cases = new Dictionary<string, StepCase>
        {
            { "idPlate", new StepCase { Script = new[] { "idPlate" }, NodeIsList = true,
                Edit = p => Find<ComboBox>(p, "comboBoxPlates").SelectedIndex = 0,
                Value = d => System.IO.Path.GetFileName(((PlateData)d).PlateFileName), Expected = "Standard96ft.pdfx" } },
            { "idPlateRange", new StepCase { Script = new[] { "idPlate", "idPlateRange@1" },
                Edit = p => Find<PlateView>(p, "plateView1").SetSelectedPlateRange("A1:B3", true),
                Value = d => ((RangeData)d).SelectedPlateRanges.TrimEnd('|'), Expected = "A1:B3" } },
            { "idAbsorbanceSingle", new StepCase { Script = new[] { "idPlate", "idAbsorbanceSingle@1" },
                Edit = p =>
                {
                    Find<WaveLengthSelection>(p, "comboBoxMeasurementWavelength").SelectedIndex = 1;
                    Find<CheckBox>(p, "checkBoxReference").Checked = true;
                    Find<WaveLengthSelection>(p, "comboBoxReferenceWavelength").SelectedIndex = 3;
                },
                Value = d => { SunriseMiniAbsorbanceSingleData a = (SunriseMiniAbsorbanceSingleData)d;
                    // The three parts are joined with "/", so one string comparison covers the
                    // measurement wavelength, the reference flag and the reference wavelength.
                    return a.MeasurementWavelength.Wavelength + "/" + a.UseReference + "/" + a.ReferenceWavelength.Wavelength; },
                Expected = "4500/True/5400" } },
            { "idShaking", new StepCase { Script = new[] { "idPlate", "idShaking@1" },
                Edit = p => { Find<Control>(p, "numericUpDown_Duration").Text = "5"; Find<ComboBox>(p, "comboBox_Intensity").SelectedIndex = 1; },
                Value = d => ((ShakingData)d).Duration.IntValue + "/" + d.GetStripeInfo()[2].Data,
                Expected = "5/Normal (Amplitude: 4.4 mm, Frequency: 9.2 Hz)" } },
            { "idMovePlate", new StepCase { Script = new[] { "idPlate", "idMovePlate@1" },
                Edit = p => Find<RadioButton>(p, "garlarioRadioButtonPlateIn").Checked = true,
                Value = d => ((MovePlateData)d).Movement, Expected = "PLATE.IN" } },
            { "idKineticCycle", new StepCase { Script = new[] { "idPlate", "idKineticCycle@1" },
                Edit = p => Find<Control>(p, "numericUpDownCycles").Text = "5",
                Value = d => ((KineticCycleData)d).Cycles.IntValue, Expected = 5 } },
            { "idKineticCondition", new StepCase { Script = new[] { "idPlate", "idKineticCycle@1", "idKineticCondition@2" },
                // a kinetic of 5 cycles: cycle 3 is in the range of the condition (2 .. 5)
                Edit = p => { ((KineticCycleData)p.Data.List.Items[1]).Cycles = 5; Find<Control>(p, "numericUpDownCycles").Text = "3"; },
                Value = d => ((KineticConditionData)d).Cycle.IntValue, Expected = 3 } },
            { "idComment", new StepCase { Script = new[] { "idPlate", "idComment@1" },
                Edit = p => Find<TextBox>(p, "textBoxComment").Text = "plate 7",
                Value = d => ((CommentData)d).Comment, Expected = "plate 7" } },
            { "idUserRequest", new StepCase { Script = new[] { "idPlate", "idUserRequest@1" },
                Edit = p => Find<TextBox>(p, "garlarioTextBoxText").Text = "Add the substrate",
                Value = d => ((UserRequestData)d).Text, Expected = "Add the substrate" } },
            { "idWaitTimer", new StepCase { Script = new[] { "idPlate", "idWaitTimer@1" },
                Edit = p => { DateTimePicker t = Find<DateTimePicker>(p, "dateTimePickerWait"); t.Value = t.MinDate.AddSeconds(90); },
                Value = d => ((WaitTimerData)d).WaitTime, Expected = TimeSpan.FromSeconds(90) } },
            { "idIncubation", new StepCase { Script = new[] { "idPlate", "idIncubation@1" },
                Edit = p => { DateTimePicker t = Find<DateTimePicker>(p, "dateTimePickerIncubation"); t.Value = t.MinDate.AddMinutes(5); },
                Value = d => ((SunriseMiniIncubationData)d).IncubationTime, Expected = TimeSpan.FromMinutes(5) } },
        };

        /// <summary>
        /// Every step of the toolbox has its panel, laid out below the header.
        /// </summary>
        [Fact]
        public void ToolboxOffersTheStepsOfTheReaderWithTheirPanels()
        {
            // Keys are collected in the order the toolbox returns its templates.
            List<string> keys = new List<string>();
            foreach (StripeData template in Device.GetStrips(Device.EditMode))
            {
                keys.Add(template.StripeKey);
                // Every template becomes a one-step script with the plate selected whenever it is
                // the plate panel.
                StripeList list = Script(true, template.StripeKey);
                // A panel taller than its header by more than 20 pixels shows it laid out content;
                // the key is the failure message.
                Assert.True(list.Items[0].Stripe.Height > StripesBar.HeaderHeight + 20, template.StripeKey);
            }
            // Assert.Equal on sequences also compares order, so the toolbox must offer exactly the
            // Cases keys, in the same order.
            Assert.Equal(Cases.Keys, keys);
            Assert.Equal(5, Device.GetGroups(Device.EditMode).Count);
        }

        /// <summary>
        /// panel value -> data -> document node -> data re-created from the node by the device.
        /// </summary>
        [Theory]
        [InlineData("idPlate")]
        [InlineData("idPlateRange")]
        [InlineData("idAbsorbanceSingle")]
        [InlineData("idShaking")]
        [InlineData("idMovePlate")]
        [InlineData("idKineticCycle")]
        [InlineData("idKineticCondition")]
        [InlineData("idComment")]
        [InlineData("idUserRequest")]
        [InlineData("idWaitTimer")]
        [InlineData("idIncubation")]
        public void PanelValueReachesTheDocumentAndComesBack(string key)
        {
            StepCase step = Cases[key];
            // For idPlate the plate stays unselected, so the value before the edit differs from
            // Expected and the edit's own selection is what sets it.
            StripeList list = Script(key != "idPlate", step.Script);
            // The step under test is always the last step of its script.
            StripeData data = list.Items[list.Count - 1];
            // Checking that the value differs before the edit proves the later match comes from
            // the edit.
            Assert.NotEqual(step.Expected, step.Value(data));

            // The edit works on the panel that Script created and reaches it through data.Stripe.
            step.Edit(data.Stripe);
            Assert.Equal(step.Expected, step.Value(data));

            // The whole list is prepared before any node is taken; the script test below does the
            // same.
            list.PrepareGenerateXML();
            ObjectDescriptor file = data.GetFileNode();
            // Only the idPlate case sets NodeIsList; every other step is re-created from Root.
            object node = step.NodeIsList ? file.List : file.Root;
            // The re-created step gets the original's indent and a fresh reading status.
            StripeData copy = Device.CreateStripeFromXML(node, new XFluorReadingStatus(), data.Indent);
            // When the device maps no step for the node, it returns null and the fallback below
            // runs.
            if (copy == null)
            {
                // measurement nodes are read by the stripe itself (the device maps none)
                copy = Device.CreateStripeData(key);
                // The node is wrapped in a new ObjectDescriptor and read by a new step of the same
                // key.
                copy.SetFileNode(new ObjectDescriptor(node), new XFluorReadingStatus());
            }
            Assert.Equal(key, copy.StripeKey);
            // The same Value reader runs on the copy, so the edited value must survive the
            // document.
            Assert.Equal(step.Expected, step.Value(copy));
        }

        /// <summary>
        /// The document nodes of a script of plate, range, shaking and absorbance with a reference
        /// wavelength, nested as the steps are (a node goes into the node list of the step above with a
        /// smaller indent), make a script the measurement server accepts for the connected reader.
        /// </summary>
        [Fact]
        public void DocumentOfTheStepsIsAScriptTheMeasurementServerAccepts()
        {
            // The plate is at indent 0, the range at indent 1, and the shaking and absorbance
            // steps sit side by side at indent 2 under the range.
            StripeList list = Script(true, "idPlate", "idPlateRange@1", "idShaking@2", "idAbsorbanceSingle@2");
            Find<PlateView>(list.Items[1].Stripe, "plateView1").SetSelectedPlateRange("A1:B3", true);
            Find<CheckBox>(list.Items[3].Stripe, "checkBoxReference").Checked = true;
            foreach (StripeData data in list.Items)
            {
                // Every step must validate before its node is used; a failure reports the step key
                // and its error text.
                Assert.True(data.ValidateHandler(), data.StripeKey + ": " + data.GetErrorString());
            }

            // The measurement's Actions take the top-level nodes.
            GarlarioMeasurement measurement = new GarlarioMeasurement();
            list.PrepareGenerateXML();
            // A stack of (indent, child action list) pairs, one for each open step that can hold
            // children.
            List<KeyValuePair<int, IList>> containers = new List<KeyValuePair<int, IList>>();
            foreach (StripeData data in list.Items)
            {
                ObjectDescriptor node = data.GetFileNode();
                // Entries at the current indent or deeper are dropped, so a node lands under the
                // nearest open step with a smaller indent. The plate (0) goes into
                // measurement.Actions; the range (1) goes under the plate. The shaking step (2)
                // goes under the range. If shaking pushed an entry at indent 2, that entry is
                // removed before absorbance (2) is placed, so absorbance also goes under the
                // range.
                containers.RemoveAll(c => c.Key >= data.Indent);
                (containers.Count > 0 ? containers[containers.Count - 1].Value : measurement.Actions).Add(node.Root);
                // Only nodes whose List is an IItemList can take child nodes.
                if (node.List is IItemList)
                {
                    containers.Add(new KeyValuePair<int, IList>(data.Indent, ((IItemList)node.List).Actions));
                }
            }
            GarlarioFile file = new GarlarioFile();
            file.DocumentContent = measurement;
            // The fixture's reader checks the assembled file.
            Assert.True(m_oFixture.Reader.ValidateScript(file));
        }

        /// <summary>
        /// DeviceTexts reads resources from the assembly of PlateData, and ReaderTexts from the
        /// assembly of SunriseMiniIncubationData; Texts picks between the two.
        /// </summary>
        private static readonly ResourceManager DeviceTexts = new ResourceManager("Garlario.At.XFluor.Device.Properties.Resources", typeof(PlateData).Assembly);
        private static readonly ResourceManager ReaderTexts = new ResourceManager("Garlario.At.XFluor.Device.SunriseMini.Properties.Resources", typeof(SunriseMiniIncubationData).Assembly);

        /// <summary>
        /// The errors and warnings one step of a script reports; the texts by resource name
        /// (SU: the reader's own resources).
        /// </summary>
        [Theory]
        [InlineData(false, "idPlate", 0, "ERR_NoPlate", "ACT_PlateWithoutAction")]
        [InlineData(true, "idPlate idPlate", 1, "ERR_PlateAlreadyDefined", "ACT_PlateWithoutAction")]
        [InlineData(true, "idPlateRange", 0, "ERR_PartOfPlateWithoutPlate ERR_PartOfPlateEmpty", "ACT_PlateWithoutAction")]
        [InlineData(true, "idPlate idPlateRange@1 idAbsorbanceSingle@2", 1, "", "")]
        [InlineData(true, "idPlate idMovePlate@1 idAbsorbanceSingle@1", 2, "SU:ERR_PlateMovedOut", "")]
        [InlineData(true, "idPlate idMovePlate@1 idShaking@1", 2, "ERR_PlateMovedOut", "")]
        [InlineData(true, "idPlate idKineticCycle@1", 1, "ERR_KineticWithoutAction", "")]
        [InlineData(true, "idPlate idKineticCycle@1 idKineticCycle@2 idAbsorbanceSingle@3", 2, "ERR_KineticCantBeNested", "")]
        [InlineData(true, "idPlate idKineticCondition@1 idAbsorbanceSingle@2", 1, "ERR_KineticConditionWithoutKinetic", "")]
        [InlineData(true, "idPlate idKineticCycle@1 idAbsorbanceSingle@2 idKineticCondition@2 idAbsorbanceSingle@3", 3, "", "StripeInfo_KineticCondition")]
        public void StepReportsItsErrorsAndWarnings(bool bSelectPlate, string script, int index, string errors, string warnings)
        {
            // The script string is split on spaces, and index picks the step that is checked.
            StripeData data = Script(bSelectPlate, script.Split(' ')).Items[index];
            // ValidateHandler must return true exactly when nothing is expected. The last case
            // expects only a warning, so a warning alone makes it false.
            Assert.Equal(errors.Length == 0 && warnings.Length == 0, data.ValidateHandler());
            // Errors carry the prefix "Err: " and warnings "Warning: ", as GetErrorString writes
            // them.
            List<string> expected = Texts(errors, "Err: ");
            expected.AddRange(Texts(warnings, "Warning: "));
            expected.Sort();
            // Both lists are sorted, so the order of the messages does not matter, but each
            // message must appear exactly as often as expected.
            List<string> reported = new List<string>(data.GetErrorString().Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries));
            reported.Sort();
            Assert.Equal(expected, reported);
        }

        /// <summary>
        /// Values out of the reader's ranges: a shaking time above the reader's maximum is an error, an
        /// incubation time below the minimum a warning.
        /// </summary>
        [Fact]
        public void ValuesOutOfTheReadersRangesAreReported()
        {
            StripeList list = Script(true, "idPlate", "idShaking@1", "idIncubation@1");
            ShakingData shaking = (ShakingData)list.Items[1];
            // One above the reader's maximum is the smallest whole value out of range.
            shaking.Duration = new Garlario.At.Common.GarlarioDecimal(shaking.TimeRangeLinear.Max + 1);
            Assert.False(shaking.ValidateHandler());
            Assert.Equal(1, shaking.NumErrors);
            // The value is formatted with "#0.0", so a maximum of 60 gives "61.0"; the range Min
            // and Max follow.
            Assert.Equal("Err: " + string.Format(DeviceTexts.GetString("ERR_MaskValueTooLarge"), DeviceTexts.GetString("ShakingTime"),
                ((decimal)shaking.TimeRangeLinear.Max + 1).ToString("#0.0"), shaking.TimeRangeLinear.Min, shaking.TimeRangeLinear.Max), shaking.GetErrorString());

            SunriseMiniIncubationData incubation = (SunriseMiniIncubationData)list.Items[2];
            // Two seconds is below the minimum, so only a warning is produced.
            incubation.IncubationTime = TimeSpan.FromSeconds(2);
            incubation.ValidateHandler();
            // No error is counted, so the warning is the whole error string.
            Assert.Equal(0, incubation.NumErrors);
            Assert.Equal("Warning: " + string.Format(ReaderTexts.GetString("ErrorTextIncubationTimeToSmall"), 5), incubation.GetErrorString());
        }

        /// <summary>
        /// Two injections of 200 µl into well A1 of the 300 µl plate, the second under a plate range of
        /// two selections (A1 and B2): A1 holds 400 µl and the injection step reports it.
        /// </summary>
        [Fact]
        public void InjectionReportsAWellOverTheWorkingVolumeInAnySelectionOfItsRange()
        {
            // Two range blocks, each holding a well and an injection; the injections are items 3
            // and 6.
            StripeList list = Script(true, "idPlate", "idPlateRange@1", "idWell@2", "idInjection@3", "idPlateRange@1", "idWell@2", "idInjection@3");
            ((RangeData)list.Items[1]).SelectedPlateRanges = "A1:A1|";
            ((RangeData)list.Items[4]).SelectedPlateRanges = "A1:A1|B2:B2|";
            // Both injections set injector A to 200 with ranges 1..300, so A1 receives 400 in
            // total.
            foreach (InjectionData injection in new[] { list.Items[3], list.Items[6] })
            {
                injection.InjectorA = new InjectorValues(injection) { Used = true, Volume = new Garlario.At.Common.GarlarioDecimal(200),
                    VolumeRange = new Garlario.At.Common.NumRange(1, 300), SpeedRange = new Garlario.At.Common.NumRange(1, 300),
                    RefillSpeedRange = new Garlario.At.Common.NumRange(1, 300) };
            }
            // The second injection is the one checked, since A1 already holds the first
            // injection's volume.
            StripeData data = list.Items[6];
            data.ValidateHandler();
            string text = new ResourceManager("Garlario.At.XFluor.Device.ResourceStringLocalize", typeof(PlateData).Assembly).GetString("ErrorTextInjectMaxWorkingVolume");
            // Contains is used because the injection step may report other messages as well.
            Assert.Contains("Err: " + string.Format(text, 300, 400), data.GetErrorString());
        }

        /// <summary>
        /// Renaming an item of a specification step (A1 to B1) reaches the names in the data and range
        /// of a Success function; A10, which only starts with the old name, stays.
        /// </summary>
        [Fact]
        public void RenameReachesOnlyTheWholeNameInSuccessDataAndRange()
        {
            Success success = new Success();
            success.Data = new SpecificationItemData();
            // The data and range fields are parsed from the parameter string that the rename then
            // edits.
            success.Parameter = "type:Success; compare:; data:A1+A10; range:A10-A1; true:; false:; cell:";
            success.ItemNotification(Tools.NotificationMode.Rename, new Tools.ControlFunctionItem { OldName = "A1", Name = "B1" });
            // "A1+A10" becomes "B1+A10", because only the whole name A1 is replaced.
            Assert.Equal("B1+A10", Find<TextBox>(success, "textBoxData").Text);
            Assert.Equal("A10-B1", Find<TextBox>(success, "textBoxRange").Text);
        }

        /// <summary>
        /// An empty names string gives an empty list. A name with "SU:" drops those three
        /// characters and is looked up in ReaderTexts; every other name is looked up in
        /// DeviceTexts.
        /// </summary>
        private static List<string> Texts(string names, string prefix)
        {
            List<string> texts = new List<string>();
            foreach (string name in names.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
            {
                texts.Add(prefix + (name.StartsWith("SU:") ? ReaderTexts.GetString(name.Substring(3)) : DeviceTexts.GetString(name)));
            }
            return texts;
        }
    }
}
