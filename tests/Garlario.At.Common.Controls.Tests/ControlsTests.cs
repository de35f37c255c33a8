/*
 * Tests for the program's WinForms controls. PlateView selections are set from text and by
 * simulated mouse drags, then read back through SelectedPlateRanges, which normalises what it is
 * given and ends each range with '|'. The numeric and date inputs must show and clear an
 * ErrorProvider message as values leave and re-enter their limits. FormBreakThread.ShowDialog must
 * return only after its delegate has run, and pass on the delegate's exception.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using Garlario.At.Common.Controls;
using Garlario.At.Common.Dialogs;
using Xunit;

namespace Garlario.At.Common.Controls.Tests
{
    public class PlateViewTests
    {
        /// <summary>
        /// A 96-well view without captions, painted once so that the mouse maps onto wells.
        /// </summary>
        private class MousePlateView : PlateView
        {
            public MousePlateView()
            {
                // Without captions the wells take the whole 254 x 170 control, which the Centre
                // arithmetic below relies on.
                ColumnCaption = eCaptionType.None;
                RowCaption = eCaptionType.None;
                Size = new Size(254, 170);
                using (Bitmap oBitmap = new Bitmap(Width, Height))
                {
                    DrawToBitmap(oBitmap, new Rectangle(0, 0, Width, Height));
                }
            }

            /// <summary>
            /// Centre of a well in pixels (origin 1,1; plate 126.5 x 84 mm; pitch 98.5 mm / 11 by 9 mm).
            /// </summary>
            private Point Centre(int iRow, int iColumn)
            {
                // Units are micrometres, so 126500 is the plate's 126.5 mm. Here the scale is
                // min(252/126500, 168/84000) ≈ 0.001992 px/µm, so width limits it. 14000 and 10500
                // are the offsets of index 0 in x and y.
                float fScale = Math.Min((Width - 2) / 126500f, (Height - 2) / 84000f);
                // With zero-based indices, A1 (0,0) gives (28, 21) and H12 (7,11) gives (225,
                // 147); the int cast rounds down.
                return new Point((int)(1 + (14000 + iColumn * 98500f / 11) * fScale), (int)(1 + (10500 + iRow * 9000f) * fScale));
            }

            public void Drag(int iRow1, int iColumn1, int iRow2, int iColumn2)
            {
                Point oFrom = Centre(iRow1, iColumn1);
                Point oTo = Centre(iRow2, iColumn2);
                // The protected handlers are called directly, so no window messages or visible
                // form are needed: one press, one move, one release.
                OnMouseDown(new MouseEventArgs(MouseButtons.Left, 1, oFrom.X, oFrom.Y, 0));
                OnMouseMove(new MouseEventArgs(MouseButtons.Left, 0, oTo.X, oTo.Y, 0));
                OnMouseUp(new MouseEventArgs(MouseButtons.Left, 1, oTo.X, oTo.Y, 0));
            }
        }

        [Fact]
        public void RangeSetFromString_ComesBackAsTheSameWells()
        {
            PlateView oView = new PlateView();

            // The input has reversed corners joined by '~', a lower-case row letter, and a
            // one-cell range written with both corners. The result shows all three normalised.
            Assert.True(oView.SetSelectedPlateRange("C4~A1|e5|H12:H12|", false));

            Assert.Equal("A1:C4|E5|H12|", oView.SelectedPlateRanges);
            Assert.True(oView.GetWell("B3").Selected);
            Assert.True(oView.GetWell("E5").Selected);
            Assert.False(oView.GetWell("D4").Selected);
            Assert.Null(oView.GetWell("I1"));
        }

        [Fact]
        public void OutOfPlateInput_IsRefusedAndKeepsTheSelection()
        {
            PlateView oView = new PlateView();
            oView.SetSelectedPlateRange("A1:B2", false);

            Assert.False(oView.SetSelectedPlateRange("A1:I12", false));
            Assert.False(oView.SetSelectedPlateRange("A1:A13|B1", false));
            Assert.False(oView.SetSelectedPlateRange("A0", false));
            Assert.False(oView.SetSelectedPlateRange("1A:B2", false));
            Assert.Equal("A1:B2|", oView.SelectedPlateRanges);

            // A smaller plate drops the selection; the old range no longer fits it.
            oView.Rows = 4;
            oView.Columns = 6;
            Assert.Equal("", oView.SelectedPlateRanges);
            Assert.False(oView.SetSelectedPlateRange("A1:H12|", false));
            Assert.True(oView.SetSelectedPlateRange("A1:D6|", false));

            // Nothing given: nothing selected.
            Assert.False(oView.SetSelectedPlateRange("", false));
            Assert.Equal("", oView.SelectedPlateRanges);
        }

        [Fact]
        public void RangeDraggedWithTheMouse_ComesBackAsTheSameWells()
        {
            MousePlateView oView = new MousePlateView();
            int iChanges = 0;
            // Counts range-changed notifications, which should come once per drag and not once per
            // mouse event.
            oView.SetRangeChangedHandler((s, e) => iChanges++);

            // Drag(4,3,1,1) goes from E4 up to B2; the corners come back ordered as B2:E4.
            oView.Drag(4, 3, 1, 1);
            Assert.Equal("B2:E4|", oView.SelectedPlateRanges);
            Assert.Equal(1, iChanges);

            // Set back from its own string, the range selects the same wells again.
            string sDragged = oView.SelectedPlateRanges;
            oView.UnselectAllWells();
            Assert.True(oView.SetSelectedPlateRange(sDragged, false));
            Assert.True(oView.GetWell("E4").Selected);
            Assert.False(oView.GetWell("E5").Selected);

            // One well in range mode keeps both corners; single-well mode takes one well only.
            oView.SelectionMode = eSelectionMode.eRangeSelection;
            oView.Drag(2, 2, 2, 2);
            Assert.Equal("C3:C3|", oView.SelectedPlateRanges);
            oView.SelectionMode = eSelectionMode.SingleWell;
            // The drag ends on H12, but only the well under the press is taken.
            oView.Drag(0, 0, 7, 11);
            Assert.Equal("A1|", oView.SelectedPlateRanges);

            // A locked view ignores the mouse.
            oView.Selectable = false;
            oView.Drag(5, 5, 6, 6);
            Assert.Equal("A1|", oView.SelectedPlateRanges);
            // Three counted changes: one for each of the three drags made while the view was
            // selectable, none for the locked one.
            Assert.Equal(3, iChanges);
        }
    }

    public class InputControlTests
    {
        [Fact]
        public void NumericUpDown_FlagsValuesOutsideItsRange()
        {
            ErrorProvider oErrors = new ErrorProvider();
            Label oUnit = new Label();
            GarlarioNumericUpDown oInput = new GarlarioNumericUpDown();
            oInput.MinValue = 400;
            oInput.MaxValue = 750;
            oInput.ErrReference = oUnit;
            oInput.ErrProvider = oErrors;

            // A typed number out of range reaches TValue (the step panels take it from there) and is flagged.
            oInput.Value = 500;
            // 300 is below MinValue 400. It is flagged on the label set as ErrReference, not on
            // the input itself.
            oInput.Text = "300";
            Assert.True(oInput.OutOfRange);
            Assert.Equal(oInput.ErrorText, oErrors.GetError(oUnit));
            Assert.Equal(300, oInput.TValue.IntValue);

            oInput.Value = 405;
            Assert.False(oInput.OutOfRange);
            Assert.Equal("", oErrors.GetError(oUnit));

            // TValue may differ from the display until the text changes again.
            oInput.TValue = 0;
            Assert.Equal("405", oInput.GarlarioText);
            oInput.Value = 406;
            Assert.Equal(406, oInput.TValue.IntValue);

            // A disabled input shows no error.
            oInput.Value = 1;
            Assert.NotEqual("", oErrors.GetError(oUnit));
            oInput.Enabled = false;
            Assert.Equal("", oErrors.GetError(oUnit));
        }

        [Fact]
        public void DateTimePicker_FlagsValuesOutsideItsRange()
        {
            ErrorProvider oErrors = new ErrorProvider();
            GarlarioDateTimePicker oPicker = new GarlarioDateTimePicker();
            oPicker.ErrProvider = oErrors;
            // The allowed window is from MinDate + 10 s to MinDate + 1 h. The two values below
            // fall 5 s before it and 5 min inside it.
            oPicker.MinValue = new DateTime(oPicker.MinDate.Ticks + TimeSpan.FromSeconds(10).Ticks);
            oPicker.MaxValue = new DateTime(oPicker.MinDate.Ticks + TimeSpan.FromHours(1).Ticks);

            oPicker.GarlarioValue = new DateTime(oPicker.MinDate.Ticks + TimeSpan.FromSeconds(5).Ticks);
            Assert.NotEqual("", oErrors.GetError(oPicker));

            oPicker.GarlarioValue = new DateTime(oPicker.MinDate.Ticks + TimeSpan.FromMinutes(5).Ticks);
            Assert.Equal("", oErrors.GetError(oPicker));
        }
    }

    public class FormBreakThreadTests
    {
        [Fact]
        public void ShowDialog_ReturnsWhenTheWorkIsDone()
        {
            object oSeen = null;
            // The delegate sleeps 300 ms before recording its parameter. oSeen can only be
            // "filter" if ShowDialog waited for the work and passed it Param.
            FormBreakThread oForm = new FormBreakThread(p => { Thread.Sleep(300); oSeen = p; }, null);
            oForm.Param = "filter";
            oForm.WindowText = "Search";
            oForm.Message = "Please wait";
            oForm.ShowDialog();
            Assert.Equal("filter", oSeen);

            FormBreakThread oFailing = new FormBreakThread(p => { throw new InvalidOperationException("no port"); }, null);
            // With the dialog not shown while the work runs, the delegate's exception must come
            // out of ShowDialog itself.
            oFailing.ShowDialogWhileRunning = false;
            Assert.Throws<InvalidOperationException>(() => oFailing.ShowDialog());
        }
    }
}
