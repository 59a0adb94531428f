/*
 * Checks that each of three form-settings managers writes a form's bounds to its own XML file and
 * that a new form of the same type gets them back. Restored drives one round trip. It saves the
 * first form, then reads the file directly to check the entry keyed by the form type's full name.
 * It then loads into a second form, which must be switched to a manual start position so the
 * stored location takes effect.
 */
using System.Drawing;
using System.Windows.Forms;
using RalnoDor.Revit.Extentions.Common.FormSettings;
using RalnoDor.Utilities.AppDomainUtils;
using RalnoDor.Utilities.SerializationUtils;
using Xunit;

namespace RalnoDor.Tests.RevitExtentions
{
    /// <summary>
    /// An empty form type; its full name is the key under which the saved bounds are found in the
    /// file.
    /// </summary>
    public class SettingsForm : Form
    {
    }

    /// <summary>
    /// Part 005's form settings: a form's place and size kept in the user's folder and given back to the next form of
    /// its kind.
    /// </summary>
    public class FormSettingsTests : AddInTestBase
    {
        /// <summary>
        /// The fileName must be the file that save writes, because the stored entry is checked
        /// there before load runs on the second form.
        /// </summary>
        private static Rectangle Restored(System.Action<Form> save, System.Action<Form> load, string fileName)
        {
            using (var form = new SettingsForm() { Bounds = new Rectangle(40, 30, 420, 310) })
            using (var next = new SettingsForm())
            {
                save(form);
                var saved = (SerializableDictionary<string, FormData>)ApplicationData.DeserializeXml(typeof(SerializableDictionary<string, FormData>), fileName);
                Assert.Equal(420, saved[typeof(SettingsForm).FullName].Width);
                load(next);
                Assert.Equal(FormStartPosition.Manual, next.StartPosition);
                return next.Bounds;
            }
        }

        [Fact]
        public void AFormsPlaceAndSizeAreSavedAndRestoredByEachManager()
        {
            var expected = new Rectangle(40, 30, 420, 310);
            // Each manager is paired with its own file name, and the expected rectangle equals the
            // bounds given in Restored, so a lost coordinate fails here.
            Assert.Equal(expected, Restored(FormSettingsManager.SaveFormData, FormSettingsManager.LoadFormData, "FormSettingsManager.xml"));
            Assert.Equal(expected, Restored(FormSettingsManagerSortMarkBID.SaveFormData, FormSettingsManagerSortMarkBID.LoadFormData, "FormSettingsManagerSortMark.xml"));
            Assert.Equal(expected, Restored(FormSettingsManagerSetSwingDirection.SaveFormData, FormSettingsManagerSetSwingDirection.LoadFormData, "FormSettingsManagerSetSwingDirection.xml"));
        }
    }
}
