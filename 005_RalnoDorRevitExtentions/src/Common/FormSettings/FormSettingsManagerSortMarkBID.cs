#region Using Directives

using System;
using System.Windows.Forms;
using System.Xml.Serialization;
using RalnoDor.Utilities.AppDomainUtils;
using RalnoDor.Utilities.Debugging.AssemblyDebug;
using RalnoDor.Utilities.SerializationUtils;

#endregion

namespace RalnoDor.Revit.Extentions.Common.FormSettings
{
    internal class FormSettingsManagerSortMarkBID : IDisposable
    {
        #region Variables

        private static FormSettingsManagerSortMarkBID _instance;

        #endregion

        #region Properties

        private static FormSettingsManagerSortMarkBID Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new FormSettingsManagerSortMarkBID();
                }
                return _instance;
            }
        }

        public SerializableDictionary<string, FormData> Items =
            new SerializableDictionary<string, FormData>();

        #endregion

        #region Constructor

        private FormSettingsManagerSortMarkBID()
        {
            try
            {
                Items = ApplicationData.DeserializeXml(Items.GetType(), "FormSettingsManagerSortMark.xml") as SerializableDictionary<string, FormData>;
            }
            catch { }

            if (Items == null)
            {
                Items = new SerializableDictionary<string, FormData>();
            }
        }

        #endregion

        #region Dispose

        public void Dispose()
        {
            try
            {
                ApplicationData.SerializeXml(Items, "FormSettingsManagerSortMark.xml");
            }
            catch (Exception ex)
            {
#if DEBUG
                DbgHelper.Write("cannot serialize, because\n{0}", ex);
#endif
            }
        }

        public static void SaveFormData(Form form)
        {
            try
            {
                Instance.Items[form.GetType().FullName] = new FormData(form);
                ApplicationData.SerializeXml(Instance.Items, "FormSettingsManagerSortMark.xml");
            }
            catch (Exception ex)
            {
#if DEBUG
                DbgHelper.Write("cannot save data, because\n{0}", ex);
#endif
            }
        }

        public static void LoadFormData(Form form)
        {
            try
            {
                if (Instance.Items.ContainsKey(form.GetType().FullName))
                {
                    FormData data = Instance.Items[form.GetType().FullName];
                    if (data != null)
                    {
                        data.SetData(form);
                    }
                }
            }
            catch (Exception ex)
            {
#if DEBUG
                DbgHelper.Write("cannot load data, because\n{0}", ex);
#endif
            }
        }

        void IDisposable.Dispose()
        {
            try
            {
                Dispose();
            }
            catch (Exception ex)
            {
#if DEBUG
                DbgHelper.Write("cannot dispose, because\n{0}", ex);
#endif
            }
        }

        #endregion
    }
}
