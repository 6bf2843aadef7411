/*
 * Normalizes each frame of a document against a reference spectrum, optionally corrected by a
 * calibration file. Process resolves each input file either from a supplied document or by opening
 * the stored filename. It then linearly interpolates the reference's first frame onto the
 * document's own x axis. Every frame is multiplied by this interpolated curve. When a calibration
 * file is present, each frame is first divided by the calibration's first frame and finally scaled
 * by that frame's maximum. New frames are collected in a separate list and swapped in only after
 * all frames succeed, and the x calibration is then set to wavelength in nanometers.
 */
using System;
using PeldaRa.Document;
using PeldaRa.Library.Math.Interpolation;
using PeldaRa.Library.PlugInSystem;
using PeldaRa.Library.PlugInSystem.Parameters;
using Brushes = System.Windows.Media.Brushes;

namespace Project.NormalizeByFile
{
    public class Processing : PostprocessingBase
    {
        public Processing() : base()
        {
            // Parameter names must match those the settings Control writes with SetValue; defaults
            // are an empty filename and no document.
            Parameters = new Params(new Param[] {new Param("FilenameReference", ParamTypes.ppFilename, ""),
                                    new Param("DocumentReference", ParamTypes.ppDocument, null),
                                    new Param("FilenameCalibration", ParamTypes.ppFilename, ""),
                                    new Param("DocumentCalibration", ParamTypes.ppDocument, null)}); 
        }

        public override string Name { get => "Normalize With Reference"; }
        public override string Description { get => "Normalize with reference files"; }
        public override PlugInTab Tab { get => PlugInTab.Postprocessing; }

        public override string GroupName { get => "General"; }

        public override string PanelName { get => "panel15"; }
        public override System.Windows.Controls.Image Icon { get => GetImageFromResource("Project.images.Normalize2.png"); }
        public override bool ShowName { get => true; }
        public override bool UseSmallImage { get => false; }

        public override PostprocessingUIBase GetSettingsControl()
        {
            // Passing this instance lets the control's SaveSettings fill in this plug-in's
            // Parameters before Process runs.
            return new Control(this);
        }

        public override bool Process(ref Document doc, bool showProcess = false)
        {
            if (doc == null)
                return true;

            string filenameWhitelight = (string)Parameters.GetValue("FilenameReference");
            string filenameCalibration = (string)Parameters.GetValue("FilenameCalibration");

            Document docWhitelight = (Document)Parameters.GetValue("DocumentReference");
            Document docCalibration = (Document)Parameters.GetValue("DocumentCalibration");

            // An in-memory document's file is preferred; only without one is the stored filename
            // opened.
            DocumentFile fileWhitelight = null;
            if (docWhitelight != null && docWhitelight.DocFile != null)
                fileWhitelight = docWhitelight.DocFile;
            else
                fileWhitelight = Application.Document.OpenFile(filenameWhitelight, false, false);

            DocumentFile fileCalibration = null;
            if (docCalibration != null && docCalibration.DocFile != null)
                fileCalibration = docCalibration.DocFile;
            else
                fileCalibration = Application.Document.OpenFile(filenameCalibration, false, false);

            // The reference file is mandatory, while the calibration file is optional and its
            // presence selects which of the two branches below runs.
            if (fileWhitelight == null)
            {
                Application.UserInterface.AddMessage("Error opening Whitelight-Reference File");
                return false;
            }

            if (fileCalibration != null)
            {
                Document targetDoc = fileWhitelight.FirstDocument;
                Document calibDoc = fileCalibration.FirstDocument;

                if (targetDoc == null || calibDoc == null)
                {
                    Application.UserInterface.AddMessage("Error documents");
                    return false;
                }

                Frame targetFrame = targetDoc.FirstFrame;
                Frame calibFrame = calibDoc.FirstFrame;
                // This x axis of the target document is both where the reference is sampled and
                // the value array assigned as the new x calibration at the end.
                double[] workingArray = doc.GetCalibrationArray(false, true);
                int workingArrayLength = workingArray.Length;
                Linear linear = new Linear();
                // The interpolator is built from the reference's x values in nanometers and its
                // first frame's data. For example, reference points 500 nm → 2 and 510 nm → 4 give
                // 3 at a document position of 505 nm.
                linear.Initialize(targetDoc.GetCalibrationArray(PeldaRa.Library.Math.Unit.Nanometer, false, false), targetFrame.Data);

                double[] valueArray = new double[workingArrayLength];

                for (int i = 0; i < workingArrayLength; i++)
                {
                    valueArray[i] = linear.GetValue(workingArray[i], false);
                }

                // Results go into a new list, so any early return false leaves doc.Frames exactly
                // as it was.
                System.Collections.Generic.List<Frame> framesNew = new System.Collections.Generic.List<Frame>(doc.Frames.Count);
                for (int index = 0; index < doc.Frames.Count; index++)
                {
                    Frame frame = doc.Frames[index];

                    if (targetFrame == null || calibFrame == null || frame == null)
                    {
                        Application.UserInterface.AddMessage("Error frames");
                        return false;
                    }

                    Frame calcFrame = new Frame(valueArray);
                    Frame frameNew = doc.Frames[index].Clone();

                    // Per point, the value is divided by the calibration frame, multiplied by the
                    // interpolated reference, then scaled by the calibration maximum. For example,
                    // value 10, calibration 5, reference 2 and calibration maximum 8 give 10 / 5 ×
                    // 2 × 8 = 32.
                    frameNew.DivideFrame(calibDoc.Frames[0], double.NaN);
                    frameNew.MultiplyFrame(calcFrame);

                    frameNew.MultiplyValue(calibDoc.Frames[0].MaxValue);

                    framesNew.Add(frameNew);
                }

                // Swapping the list in happens only after every frame was processed, and the axis
                // is then relabelled to match the positions the reference was sampled at.
                doc.Frames = framesNew;

                doc.xCalibration.Type = CalibType.Wavelength;
                doc.xCalibration.Unit = PeldaRa.Library.Math.Unit.Nanometer;
                doc.xCalibration.ValueArray = workingArray;
            }
            else
            {
                // Without a calibration file, only the multiplication by the interpolated
                // reference is applied.
                Document targetDoc = fileWhitelight.FirstDocument;

                if (targetDoc == null)
                {
                    Application.UserInterface.AddMessage("Error wightlight document");
                    return false;
                }

                Frame targetFrame = targetDoc.FirstFrame;
                double[] workingArray = doc.GetCalibrationArray(false, true);
                int workingArrayLength = workingArray.Length;
                Linear linear = new Linear();
                linear.Initialize(targetDoc.GetCalibrationArray(PeldaRa.Library.Math.Unit.Nanometer, false, false), targetFrame.Data);

                double[] valueArray = new double[workingArrayLength];

                for (int i = 0; i < workingArrayLength; i++)
                {
                    valueArray[i] = linear.GetValue(workingArray[i], false);
                }

                // Unlike the calibration branch, the reference frame is built once here and reused
                // for every frame.
                Frame calcFrame = new Frame(valueArray);
                System.Collections.Generic.List<Frame> framesNew = new System.Collections.Generic.List<Frame>(doc.Frames.Count);
                for (int index = 0; index < doc.Frames.Count; index++)
                {
                    Frame frame = doc.Frames[index];

                    if (targetFrame == null || frame == null)
                    {
                        Application.UserInterface.AddMessage("Error whitelight frame");
                        return false;
                    }

                    Frame frameNew = doc.Frames[index].Clone();

                    frameNew.MultiplyFrame(calcFrame);
                    framesNew.Add(frameNew);
                }

                doc.Frames = framesNew;

                doc.xCalibration.Type = CalibType.Wavelength;
                doc.xCalibration.Unit = PeldaRa.Library.Math.Unit.Nanometer;
                doc.xCalibration.ValueArray = workingArray;
            }

            return true;
        }
    }
}
