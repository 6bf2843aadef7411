/*
 * Holds the per-view display state for a document: cursor position, zoom, the mouse selection and
 * further selections, child documents and drawing flags.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media.Media3D;
using PeldaRa.Document;

namespace PeldaRa.Library.Views {
  public class Info {

    public Document.Document Document { get; set; }
    public List<Document.Document> ChildDocuments = new List<Document.Document>();
    public bool ShowChildDocumentsBehind = false;

    /// <summary>
    /// Setting this also resets the cursor to 0,0,0 when any index is at or beyond the document's
    /// size in that dimension. Example: xPos 150 on a 100-wide document resets all three; negative
    /// indices are not reset. Nothing happens when no document is set.
    /// </summary>
    public bool DocumentChanged {
      get {
        return (documentChanged);
      }
      set {
        documentChanged = value;
        if (Document == null) return;
        if (!(xPos < Document.xDim && yPos < Document.yDim) || !(zPos < Document.zDim)) {
          xPos = 0;
          yPos = 0;
          zPos = 0;
        }
      }
    }
    private bool documentChanged = false;
    public int xPos = 0;
    public int yPos = 0;
    public int zPos = 0;
    public Point3D? DocumentPosition = new Point3D();

    public Zoom Zoom = new Zoom();

    public Selection MouseSelection = null;
    public List<Selection> Selections = new List<Selection>();
    public List<Point3D> xAxisConditions = new List<Point3D>();

    public bool IsLinearDrawing = true;

    public bool IsCursorVisible = true;

    public Info() {

      Document = null;

      Zoom.Reset();

      // Two points make the selection a rectangle in Selection.IsPointInSelection.
      MouseSelection = new Selection(this);
      MouseSelection.Points.Add(new Point(0,0));
      MouseSelection.Points.Add(new Point(0, 0));

    }
  }
}
