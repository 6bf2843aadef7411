using System;
using System.Windows;
using System.Windows.Controls;

using LightningChartLib.WPF.Charting;
using LightningChartLib.WPF.Charting.Axes;
using LightningChartLib.WPF.Charting.Views.ViewXY;
using LightningChartLib.WPF.Charting.Markers;
using LightningChartLib.WPF.Charting.Cursors;

using PeldaRa.Controls.Acquisition;
using PeldaRa.Controls.Selection;
using PeldaRa.Document;
using PeldaRa.Library;

namespace PeldaRa.Controls.Document.Views
{
    /// <summary>
    /// Interaction logic for ViewImageToolBar.xaml
    /// </summary>
    public partial class ViewImageToolBar : ToolBar
    {
        /// <summary>
        /// Applies the shared themed toolbar style if the resource is found; otherwise the default
        /// ToolBar style stays.
        /// </summary>
        public ViewImageToolBar()
        {
            InitializeComponent();

            Style style = Application.Current.TryFindResource(ActiproSoftware.Windows.Themes.SharedResourceKeys.ToolBarStyleKey) as Style;
            if (style != null)
                Style = style;
        }
    }
    #region ViewBase

    /// <summary>
    /// Base class for document views. It exposes the owning DocumentControl's document and chart.
    /// Each lifecycle, update, zoom and input member is a virtual hook that does nothing here,
    /// except DocumentChanged, the UpdateData overload and GetDataValue.
    /// </summary>
    public class ViewBase
    {
        private DocumentControl documentControl;
		internal WindowHalfWidth windowHalfWidth = null;
		internal WindowValue windowValue = null;
        public ViewState State = ViewState.None;
        private bool hideSelection = false;
        /// <summary>
        /// Defaults to true; ImageAcquisitionControl sets it to false for its compact image view.
        /// </summary>
        private bool updateDocumentInfo = true;

        public ViewBase()
        {
        }

        #region DocumentControl

        public DocumentControl DocumentControl
        {
            get { return documentControl; }
            set { documentControl = value; }
        }

        #endregion

        #region Document

        /// <summary>
        /// The getter returns null when no DocumentControl is set, but the setter dereferences it
        /// directly, so DocumentControl must be assigned before a document is set.
        /// </summary>
        public PeldaRa.Document.Document Document
        {
            get
            {
                if (documentControl == null) return null;
                return documentControl.Document;
            }
            set
            {
                documentControl.Document = value;
            }
        }

        #endregion

        #region ChartControl

        /// <summary>
        /// Null whenever no DocumentControl is set, which is why the views check ChartControl
        /// before using it.
        /// </summary>
        public LightningChart ChartControl
        {
            get
            {
                if (documentControl != null)
                    return documentControl.ChartControl;
                return null;
            }
        }

        #endregion

        public virtual bool HideCursor { get; set; }

        #region HideSelection

        public bool HideSelection
        {
            get { return hideSelection; }
            set { hideSelection = value; }
        }
        #endregion

        public virtual bool ShowHalfWidth { get; set; }
        public virtual bool ShowValueWindow { get; set; }

        #region UpdateDocumentInfo

        public bool UpdateDocumentInfo
        {
            get { return updateDocumentInfo; }
            set { updateDocumentInfo = value; }
        }

        #endregion

        #region IsLegendBoxVisible

        public virtual bool IsLegendBoxVisible { get; set; }

        #endregion

        #region SelectionMode
        public virtual eMouseSelection SelectionMode { get; set; }
        #endregion

        public virtual void Init()
        {
        }

        public virtual void CleanUp()
        {
        }

        public virtual void ResetEvents()
        {
        }

        public virtual void Reset()
        {
        }

        public virtual void DocumentChanged()
        {
            // Every document change refreshes the toolbar, through whichever override a derived
            // view provides.
            UpdateToolbar();
        }

        public virtual void UpdateToolbar()
        {
        }

        public virtual void UpdateData()
        {
        }

        /// <summary>
        /// The base version ignores both factor arguments and does a plain UpdateData.
        /// </summary>
        public virtual void UpdateData(bool UseMultiplicationFactor, double MultiplicationFactor)
        {
            UpdateData();
        }

        public virtual void UpdateTheme()
        {
        }

        public virtual void UpdateCursor(bool xChanged = false, bool yChanged = false, bool zChanged = false)
        {
		}

		public virtual void ResetZoom()
        {
        }


        public virtual void PanView(double deltaX, double deltaY)
        {
        }

        public virtual void HandleKeyDown(System.Windows.Input.KeyEventArgs e)
        {
        }

        public virtual void HandleKeyUp(System.Windows.Input.KeyEventArgs e)
        {
        }

        /// <summary>
        /// Returns NaN when there is no document, no frames, or zPos is not below zDim. Otherwise
        /// it reads the frame with NaN as the default. For example, with zDim 3, zPos 3 gives NaN
        /// and zPos 2 reads the third frame. A negative zPos passes this check.
        /// </summary>
        public virtual double GetDataValue(int xPos, int yPos = 0, int zPos = 0)
        {
            if (this.Document == null || this.Document.Frames.Count == 0 || zPos >= this.Document.zDim)
                return double.NaN;

            double dataValue = double.NaN;
            dataValue = this.Document.Frames[zPos].GetValueAt(xPos, yPos, double.NaN);

            return dataValue;
        }

        public virtual void SetSelectionRectangleAxisBased(Rect rect) { }
    }

    /// <summary>
    /// Tags a view class with the DisplayMode it renders, a display name and an icon resource key.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct)]
    public class ViewAttribute : System.Attribute
    {
        public DisplayMode DisplayMode;
        public String ModeName;
        public String IconResourceString;

        public ViewAttribute(DisplayMode DisplayMode, String ModeName, String IconResourceString)
        {
            this.DisplayMode = DisplayMode;
            this.ModeName = ModeName;
            this.IconResourceString = IconResourceString;
        }
    }

    #endregion

    #region ViewNone

    /// <summary>
    /// The view for DisplayMode.None, with an empty icon key and only the base class's default
    /// behavior.
    /// </summary>
    [View(DisplayMode.None, "None", "")]
    public class ViewNone : ViewBase
    {
        public ViewNone()
        {
        }
    }
    #endregion

    /// <summary>
    /// Interaction logic for ZoomToolbar.xaml
    /// </summary>
    public partial class ZoomToolBar : ToolBar
    {
        /// <summary>
        /// Applies the same shared toolbar style lookup as ViewImageToolBar, keeping the default if
        /// the resource is missing.
        /// </summary>
        public ZoomToolBar()
        {
            InitializeComponent();

            Style style = Application.Current.TryFindResource(ActiproSoftware.Windows.Themes.SharedResourceKeys.ToolBarStyleKey) as Style;
            if (style != null)
                Style = style;
        }
    }
}
