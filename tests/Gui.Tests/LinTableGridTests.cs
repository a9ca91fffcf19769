/*
 * Drives a DataGridWithVertScrollBar bound to a three-row linearisation table inside a shown form,
 * and checks which rows DeleteCurrentLine removes. The row to delete is chosen by setting the
 * grid's binding position, and the CurrentLineDeleted event reports whether the delete happened.
 */
using System.Data;
using System.Windows.Forms;
using Xunit;
using ZALVAREN.EddDtmSuite.Runtime.GUI;

namespace Gui.Tests
{
    public class LinTableGridTests
    {
        // The linearisation table keeps its 0 % row: deleting it is refused while no other row
        // holds 0 %, any other row goes.
        [Fact]
        public void FirstRowOfTheTableCannotBeDeleted()
        {
            DataTable table = new DataTable("Lin");
            table.Columns.Add("Percent", typeof(double));
            table.Columns.Add("Lin", typeof(double));
            table.Columns.Add("Scaled", typeof(double));
            table.Rows.Add(0.0, 0.0, 0.0);
            table.Rows.Add(50.0, 40.0, 400.0);
            table.Rows.Add(100.0, 100.0, 1000.0);
            table.AcceptChanges();

            using (Form form = new Form())
            {
                DataGridWithVertScrollBar grid = new DataGridWithVertScrollBar();
                form.Controls.Add(grid);
                DataGridTableStyle style = new DataGridTableStyle { MappingName = "Lin" };
                foreach (DataColumn c in table.Columns)
                    style.GridColumnStyles.Add(new DataGridTextBoxColumn { MappingName = c.ColumnName, Width = 50 });
                grid.TableStyles.Add(style);
                grid.DataSource = table;
                grid.AllRowsCanBeEmpty = false;
                grid.NotDeletableValueMin = 0;
                grid.NotDeletableValueMax = 100;
                // The form is shown before any delete, so the grid exists and is bound when
                // DeleteCurrentLine runs.
                form.Show();

                // Starts as true, so the first assertion only passes if the event really reports
                // false.
                bool deleted = true;
                grid.CurrentLineDeleted += (s, d) => deleted = d;
                BindingManagerBase position = grid.BindingContext[grid.DataSource, grid.DataMember];

                position.Position = 0;
                grid.DeleteCurrentLine();
                Assert.False(deleted);
                // Select() leaves out rows marked deleted, so all three rows are still present.
                Assert.Equal(3, table.Select().Length);

                position.Position = 1;
                grid.DeleteCurrentLine();
                Assert.True(deleted);
                // Only 0 and 100 remain in the first column, which shows the 50 % row was the one
                // removed.
                Assert.Equal(new[] { 0.0, 100.0 }, new[] { (double)table.Select()[0][0], (double)table.Select()[1][0] });
            }
        }
    }
}
