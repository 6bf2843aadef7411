/*
 * Exposes the Activated and DocumentChanged overrides as the OnActivated and OnDocumentChanged
 * events, so a host can react to them without subclassing DocumentControl.
 */
namespace PeldaRa.Controls.Document
{
    public class DocumentControlSimple : DocumentControl
    {
        public DocumentControlSimple()
        {
            InitializeComponent();
        }

        public event System.Windows.RoutedEventHandler? OnActivated;
        public event System.Windows.RoutedEventHandler? OnDocumentChanged;

        public override void Activated()
        {
            // Handlers receive null as the event arguments.
            OnActivated?.Invoke(this, null);
        }

        public override void DocumentChanged()
        {
            OnDocumentChanged?.Invoke(this, null);
        }
    }
}
