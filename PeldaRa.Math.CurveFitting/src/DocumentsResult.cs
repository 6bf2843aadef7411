/*
 * Groups the output documents of a calculation. Reset clears the references and empties the
 * existing curve list instead of replacing it.
 */
using System.Collections.Generic;
using PeldaRa.Document;

namespace PeldaRa.Math.CurveFitting
{
  public class DocumentsResult
  {    
    public PeldaRa.Document.Document DocumentCalculated;
    public List<PeldaRa.Document.Document> DocumentsCurve = new List<PeldaRa.Document.Document>();
    public PeldaRa.Document.Document DocumentRest;
    public void Reset()
    {
      DocumentCalculated = null;
      DocumentsCurve.Clear();
      DocumentRest = null;
    }
  }
}
