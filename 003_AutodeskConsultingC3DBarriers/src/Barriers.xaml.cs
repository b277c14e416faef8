using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using Autodesk.Consulting.C3D.Barriers.Data;
using App = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace Autodesk.Consulting.C3D.Barriers
{
    /// <summary>
    /// The modal dialog of the Barriers command: one row of barrier settings per alignment in the
    /// drawing, each editable. OK builds the barriers from the rows and closes; Cancel closes.
    /// </summary>
    public partial class Barriers : Window
    {
        private readonly ObservableCollection<Barrier> _barriers = new ObservableCollection<Barrier>();

        public Barriers()
        {
            InitializeComponent();
            TypeColumn.ItemsSource = Enum.GetValues(typeof(BarrierType));

            var db = App.DocumentManager.MdiActiveDocument.Database;
            var validations = new Validations();
            using (var ts = db.TransactionManager.StartTransaction())
            {
                foreach (var alignment in new DataReader().Extract(db, validations)._alignmentList)
                {
                    _barriers.Add(BarrierData.GetBarrierData(alignment));
                }

                ts.Commit();
            }

            if (validations.HasErrors)
            {
                MessageBox.Show(validations.GetAllMessages(), Title);
            }

            BarrierGrid.ItemsSource = _barriers;
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            // A cell still being edited is committed first, so its value is built too.
            BarrierGrid.CommitEdit(DataGridEditingUnit.Row, true);
            BarrierData.ProcessBarriers(_barriers);
            Close();
        }
    }
}
