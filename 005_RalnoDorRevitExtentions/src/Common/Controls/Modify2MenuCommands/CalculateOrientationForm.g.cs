namespace RalnoDor.Revit.Extentions.Common.Controls.Modify2MenuCommands {
    
    
    public partial class CalculateOrientationForm : System.Windows.Window {
        
        public CalculateOrientationForm() {
            InitializeComponent();
        }
        
        private void button2_Click(object sender, System.Windows.RoutedEventArgs e) {
            DialogResult = true;
            Close();
        }
    }
}
