/*
 * Shows one page at a time from a panel of child elements and steps through them with previous and
 * next buttons. The ContentProperty attribute sends content written inside the element in XAML to
 * Children, which the constructor binds once to the inner panel's collection. Update is the one
 * place that sets the button states and page visibility. It runs on Loaded and after every button
 * click, so a change to SelectedPageIndex made from outside shows only on the next of those.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace PeldaRa.PlugIns.Acquisition.CCD.Normalize.Controls
{
    [ContentProperty("Children")]
    public partial class Wizard : UserControl
    {
        public static readonly DependencyPropertyKey ChildrenProperty = DependencyProperty.RegisterReadOnly("Children", typeof(UIElementCollection), typeof(Wizard), new PropertyMetadata());
        public UIElementCollection Children
        {
            get { return (UIElementCollection)GetValue(ChildrenProperty.DependencyProperty); }
            set { SetValue(ChildrenProperty, value); }
        }
        /// <summary>
        /// Zero-based page index. The buttons keep it within 0..Count-1 because Update disables the
        /// button that would step past either edge; with 3 pages and index 2, Next is disabled.
        /// </summary>
        public int SelectedPageIndex = 0;

        public Wizard()
        {
            InitializeComponent();
            Children = ctrlMain.Children;
            Loaded += Wizard_Loaded;
        }

        private void Update()
        {
            if( Children.Count <= 1)
            {
                btnPrevious.IsEnabled = false;
                btnNext.IsEnabled = false;
            }
            else if( SelectedPageIndex == 0)
            {
                btnPrevious.IsEnabled = false;
                btnNext.IsEnabled = true;
            }
            else if( SelectedPageIndex == Children.Count-1)
            {
                btnPrevious.IsEnabled = true;
                btnNext.IsEnabled = false;
            }
            else
            {
                btnPrevious.IsEnabled = true;
                btnNext.IsEnabled = true;
            }

            foreach (UIElement element in Children)
            {
                element.Visibility = Visibility.Hidden;
            }

            Children[SelectedPageIndex].Visibility = Visibility.Visible;
        }

        private void Wizard_Loaded(object sender, RoutedEventArgs e)
        {
            Update();
        }

        private void btnPrevious_Click(object sender, RoutedEventArgs e)
        {
            SelectedPageIndex--;
            Update();
        }

        private void btnNext_Click(object sender, RoutedEventArgs e)
        {
            SelectedPageIndex++;
            Update();
        }
    }
}
