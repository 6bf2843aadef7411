/*
 * Hosts wizard pages as children of the ctrlMain panel and shows one at a time, with Previous and
 * Next buttons to step between them. Update hides every page, calls Exit on the page shown before
 * and Init on the selected page, then shows it. Each child must implement IWizardPage, because
 * Update casts to it. The first Update runs on Loaded, and callers who change SelectedPageIndex
 * must call Update themselves.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace PeldaRa.Controls.General
{
    /// <summary>
    /// Interaction logic for Wizard.xaml
    /// </summary>
    [ContentProperty("Children")]
    public partial class Wizard : UserControl
    {
        public int SelectedPageIndex = 0;
        int LastSelectedPageIndex = -1;

        public Wizard()
        {
            InitializeComponent();

            // Children is the panel's own collection, so pages added as content go straight into
            // ctrlMain.
            Children = ctrlMain.Children;

            this.Loaded += Wizard_Loaded;

        }
        public UIElementCollection Children
        {
            get { return (UIElementCollection)GetValue(ChildrenProperty.DependencyProperty); }
            set { SetValue(ChildrenProperty, value); }
        }

        public static readonly DependencyPropertyKey ChildrenProperty =
            DependencyProperty.RegisterReadOnly("Children", typeof(UIElementCollection), typeof(Wizard), new PropertyMetadata());



        /// <summary>
        /// With disableButtons true, only the buttons change and the page stays as it is. Otherwise
        /// at least one page must exist, because the selected page is indexed directly.
        /// </summary>
        public void Update(bool disableButtons = false)
        {
            if (disableButtons)
            {
                btnPrevious.IsEnabled = false;
                btnNext.IsEnabled = false;
            }
            else
            {
                if (Children.Count <= 1)
                {
                    btnPrevious.IsEnabled = false;
                    btnNext.IsEnabled = false;
                }
                else if (SelectedPageIndex == 0)
                {
                    btnPrevious.IsEnabled = false;
                    btnNext.IsEnabled = true;
                }
                else if (SelectedPageIndex == Children.Count - 1)
                {
                    btnPrevious.IsEnabled = true;
                    btnNext.IsEnabled = false;
                }
                else
                {
                    btnPrevious.IsEnabled = true;
                    btnNext.IsEnabled = true;
                }

                foreach (UIElement v in Children) { v.Visibility = Visibility.Hidden; }

                // Exit runs before Init. When Update repeats on the same index, the same page gets
                // Exit and then Init again.
                if (LastSelectedPageIndex >= 0)
                    ((IWizardPage)Children[LastSelectedPageIndex]).Exit();

                Children[SelectedPageIndex].Visibility = Visibility.Visible;
                ((IWizardPage)Children[SelectedPageIndex]).Init();

                LastSelectedPageIndex = SelectedPageIndex;
            }

          
        }

        private void Wizard_Loaded(object sender, RoutedEventArgs e)
        {
            Update();
        }

        private void btnPrevious_Click(object sender, RoutedEventArgs e)
        {
            // The index stays in range only because the buttons are disabled at the first and last
            // page.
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
