/*
 * Checks data objects of the XFluor front-end steps against a shared DeviceFixture that provides
 * the device and a form for panels. Scripts are built from step keys with indents, their panels
 * are added to the fixture form, and then the step data is validated, edited through a function
 * control, or turned into document nodes. Tests that read nodes call PrepareGenerateXML on the
 * list before GetFileNode. Expected error texts come from the device assembly's resources, so
 * assertions follow whatever those resources contain.
 */
using System;
using System.IO;
using System.Resources;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;
using Garlario.At.DocumentManagement;
using Garlario.At.DocumentManagement.Reader;
using Garlario.At.XFluor.Core;
using Garlario.At.XFluor.Device.ControlFunctions;
using Garlario.At.XFluor.Device.SunriseMini;
using Xunit;

namespace Garlario.At.XFluor.Device.Tests
{
    /// <summary>
    /// The data behind the general steps of the XFluor front end: well names, a wait step read back
    /// from its document node, the validation of kinetics and specification items, the edits of
    /// a specification function, and an absorbance step restored by its serializer.
    /// </summary>
    public class StepDataTests : IClassFixture<DeviceFixture>
    {
        /// <summary>
        /// One fixture instance is shared by all tests in the class, so every panel created here
        /// ends up on the same form.
        /// </summary>
        private readonly DeviceFixture m_oFixture;

        /// <summary>
        /// Resource set of the assembly that holds PlateData, used to build the exact error text a
        /// step should report.
        /// </summary>
        private static readonly ResourceManager DeviceTexts = new ResourceManager("Garlario.At.XFluor.Device.Properties.Resources", typeof(PlateData).Assembly);

        public StepDataTests(DeviceFixture fixture)
        {
            m_oFixture = fixture;
        }

        /// <summary>
        /// A script of the given steps ("key@indent"), each with its panel shown.
        /// </summary>
        private StripeList Script(params string[] steps)
        {
            // A step without "@" gets indent 0; the indent is set only after the step has been
            // inserted into the list.
            StripeList list = new StripeList();
            foreach (string step in steps)
            {
                string[] parts = step.Split('@');
                StripeData data = m_oFixture.Device.CreateStripeData(parts[0]);
                list.InsertStripe(list.Count, data);
                data.Indent = parts.Length > 1 ? int.Parse(parts[1]) : 0;
            }
            foreach (StripeData data in list.Items)
            {
                m_oFixture.Form.Controls.Add(data.CreateStripe());
            }
            // Processes pending window messages, so the newly added panels are in place before the
            // test goes on.
            Application.DoEvents();
            return list;
        }

        [Theory]
        [InlineData(1, "A1")]
        [InlineData(8, "H1")]
        [InlineData(26, "Z1")]
        [InlineData(32, "AF1")]
        public void RowsAreNamedByLetters(int row, string well)
        {
            // Rows past 26 take two letters: 27 is AA, so 32 is AF; both classes must give the
            // same name.
            Assert.Equal(well, BaseMeasurementData.PosToWell(row, 1));
            Assert.Equal(well, RangeData.PosToWell(row, 1));
        }

        [Fact]
        public void WaitReadFromANodeWithoutInjectionIsNotTimedFromAnInjection()
        {
            StripeList list = Script("idPlate", "idWaitTimer@1");
            WaitTimerData wait = (WaitTimerData)list.Items[1];
            list.PrepareGenerateXML();
            ObjectDescriptor node = wait.GetFileNode();

            // The flag is set true first, so the assertion shows that reading a node without an
            // injection clears it.
            wait.InjectionReference = true;
            wait.SetFileNode(new ObjectDescriptor(node.Root), new XFluorReadingStatus());
            Assert.False(wait.InjectionReference);
        }

        [Fact]
        public void KineticWithoutActionIsAnErrorAlsoBesideAWell()
        {
            // The absorbance step sits at indent 2 under the well, not directly under the kinetic,
            // and the kinetic still counts as having no action.
            StripeList list = Script("idPlate", "idKineticCycle@1", "idWell@1", "idAbsorbanceSingle@2");
            StripeData kinetic = list.Items[1];
            Assert.False(kinetic.ValidateHandler());
            Assert.Contains(DeviceTexts.GetString("ERR_KineticWithoutAction"), kinetic.GetErrorString());
        }

        [Fact]
        public void SpecificationItemWithAFieldWithoutValueReportsAnEmptyField()
        {
            StripeList list = Script("idSpecification", "idSpecificationItem");
            SpecificationItemData item = (SpecificationItemData)list.Items[1];
            item.Items.Add(new KeyValue("Raw", "type:RawData; ranges:A1:H12|; cell:B2;"));
            Assert.False(item.ValidateHandler());
            // The expected text is the resource format filled with the field name "Raw".
            Assert.Contains(string.Format(DeviceTexts.GetString("ERR_OneOrMoreEmptyFields"), "Raw"), item.GetErrorString());
        }

        [Fact]
        public void AccuracyOptionEditedInTheFunctionIsStoredInTheItem()
        {
            StripeList list = Script("idSpecification", "idSpecificationItem");
            SpecificationItemData item = (SpecificationItemData)list.Items[1];
            item.Items.Add(new KeyValue("Accuracy", ""));
            CalculateAccuracy function = new CalculateAccuracy();
            // Data is assigned before Name and Parameter, so the control is linked to the item
            // whose entry has that name.
            function.Data = item;
            function.Name = "Accuracy";
            function.Parameter = "type:CalculateAccuracy; rawdata:; accuracy:; mod:1; cell:B2";

            ((CheckBox)function.Controls.Find("checkBoxShowMOD", true)[0]).Checked = false;
            // The parameter starts with mod:1; unchecking the box must rewrite the item's stored
            // value to mod:0.
            Assert.Contains("mod:0", item.Items[0].Value);
        }

        [Fact]
        public void AbsorbanceFilterAttenuationComesBackFromTheStripeSerializerIntoTheDocument()
        {
            StripeList list = Script("idPlate", "idAbsorbanceSingle@1");
            SunriseMiniAbsorbanceSingleData abs = (SunriseMiniAbsorbanceSingleData)list.Items[1];
            // The last constructor argument, 3, is the attenuation expected back in the document.
            abs.MeasurementWavelength = new XFluorFilterEntry("492 nm", "ABS", 4920, 100, 3);
            MemoryStream stream = new MemoryStream();
            new BinaryFormatter().Serialize(stream, abs);
            stream.Position = 0;
            SunriseMiniAbsorbanceSingleData copy = (SunriseMiniAbsorbanceSingleData)new BinaryFormatter().Deserialize(stream);

            list.RemoveStripe(abs);
            list.InsertStripe(1, copy);
            // The deserialized copy is given the fixture's device and indent 1 after insertion,
            // before XML is prepared.
            copy.Device = m_oFixture.Device;
            copy.Indent = 1;
            list.PrepareGenerateXML();
            MeasurementAbsorbance node = (MeasurementAbsorbance)copy.GetFileNode().Root;
            // Path in the generated node: first action of the measurement is the well, then its
            // reading, then the reading's label.
            ReadingLabel label = (ReadingLabel)((MeasurementReading)((Well)node.Actions[0]).Actions[0]).Actions[0];
            Assert.Equal("3", label.ExFilter.Attenuation);
        }
    }
}
