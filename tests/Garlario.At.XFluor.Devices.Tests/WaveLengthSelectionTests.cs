using System.Windows.Forms;
using Garlario.At.XFluor.Core;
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
    }
}
