using System.Reflection;
using System.Windows.Forms;
using Garlario.At.Common;
using Garlario.At.XFluor.Core;
using Garlario.At.XFluor.Device.SunriseMini;
using Xunit;

namespace Garlario.At.XFluor.Device.Tests
{
    /// <summary>
    /// The wavelength list of the absorbance panel, filled with the filters of a reader as the panel
    /// fills it.
    /// </summary>
    public class WaveLengthSelectionTests
    {
        [Fact]
        public void StoredWavelengthIsSelectedAlsoForFiltersWithAttenuation()
        {
            using (Form form = new Form())
            {
                WaveLengthSelection selection = new WaveLengthSelection();
                form.Controls.Add(selection);
                selection.Clear();
                selection.AddValue(405, 10, 1);
                selection.AddValue(450, 10, 1);
                selection.AddValue(620, 10, 0);
                selection.UseCombobox = true;

                selection.SetSelection(450, 10);
                Assert.Equal(450, selection.Wavelength);
                Assert.Equal(1, selection.Attenuation);

                selection.SetSelection(620, 10);
                Assert.Equal(620, selection.Wavelength);
                Assert.Equal(0, selection.Attenuation);
            }
        }

        /// <summary>
        /// The wavelength range check of a measurement step against a reader range of 300..700 nm (held
        /// in tenths of a nanometre): a range reaching past 700 nm, or running backwards, fails.
        /// </summary>
        [Fact]
        public void WavelengthRangeOutsideTheReaderOrBackwardsFailsTheCheck()
        {
            SunriseMiniAbsorbanceSingleData step = new SunriseMiniAbsorbanceSingleData();
            MethodInfo check = typeof(BaseMeasurementData).GetMethod("CheckWavelengthRange", BindingFlags.Instance | BindingFlags.NonPublic);
            NumRangeCollection reader = new NumRangeCollection("3000~7000:10");
            Assert.True((bool)check.Invoke(step, new object[] { 4000, 5000, 100, reader, "Wavelength" }));
            Assert.False((bool)check.Invoke(step, new object[] { 4000, 8000, 100, reader, "Wavelength" }));
            Assert.False((bool)check.Invoke(step, new object[] { 5000, 4000, 100, reader, "Wavelength" }));
        }
    }
}
