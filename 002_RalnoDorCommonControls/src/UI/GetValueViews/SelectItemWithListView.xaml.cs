/*
 * Window that closes itself when its view model raises Close, where CloseView sets DialogResult,
 * detaches from the view model's Close event and closes. The Closed handler also detaches, so a
 * window closed another way does not stay subscribed. CloseView removes that handler before
 * closing because it has already unsubscribed.
 */
using RalnoDor.Common.UI;
using RalnoDor.Revit.WPFStyles.Base;
using System.Windows;

namespace RalnoDor.CommonControls.UI.GetValueViews
{
	/// <summary>
	/// Interaction logic for SelectItemWithListView.xaml
	/// </summary>
	public partial class SelectItemWithListView : Window
	{
        bool _setlocationByMouse;

		public SelectItemWithListView(bool setLocationByMouse)
		{
            _setlocationByMouse = setLocationByMouse;
			this.InitializeComponent();
            this.Loaded += OptionsMainView_Loaded;
			Closed += OptionsMainView_Closed;
		}

        private void OptionsMainView_Loaded(object sender, RoutedEventArgs e)
        {
            if (_setlocationByMouse)
            {
                WindowStateSettingsHelper.SetFormLocationByMouse(this);
            }
        }

        public void CloseView(bool b)
		{
			this.DialogResult = b;
			if (DataContext is ViewModelBase vmb)
			{
				vmb.Close -= CloseView;
			}
			Closed -= OptionsMainView_Closed;
			this.Close();

		}

		private void OptionsMainView_Closed(object sender, System.EventArgs e)
		{
			if (DataContext is ViewModelBase vmb)
			{
				vmb.Close -= CloseView;
			}
		}

	}
}
