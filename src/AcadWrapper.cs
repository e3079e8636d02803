/*
 * Drives a COM automation application through late-bound dynamic calls. A caller first attaches to
 * a running instance or starts one by ProgID, then adds a document. The drawing methods then place
 * lines, text, multiline text and block inserts in that document's model space. Application must
 * be set before AddDocument or MakeAcadVissible, and Document before most drawing calls, or
 * ArgumentException is thrown. Message-filter registration is passed through to MessageFilter.
 */
using System;
using System.Runtime.InteropServices;

namespace AutoCADWrapper
{
    public class AcadWrapper
    {
        public dynamic Application { get; set; }
        public dynamic Document { get; set; }

        public AcadWrapper() { }

        public void GetActiveObject(string progId)
        {
            // Attaches to an instance already registered as running under progId; a COMException
            // results if none is running.
            Application = Marshal.GetActiveObject(progId);
        }

        public void CreateInstance(string progId)
        {
            // The true argument permits a non-public default constructor; an unknown ProgID makes
            // GetTypeFromProgID return null, so CreateInstance then throws.
            Application = Activator.CreateInstance(System.Type.GetTypeFromProgID(progId), true);
        }

        public void RegisterMessageFilter()
        {
            MessageFilter.Register();
        }

        public void RevokeMessageFilter()
        {
            MessageFilter.Revoke();
        }

        private void CheckAcadInitialized()
        {
            if (Application == null)
            {
                throw new ArgumentException("AutoCAD application is not initialized.", "Application");
            }
        }

        private void CheckDocInitilized()
        {
            if (Document == null)
            {
                throw new ArgumentException("AutoCAD Document is null.", "Document");
            }
        }

        public void MakeAcadVissible()
        {
            CheckAcadInitialized();
            // Any exception from setting Visible is swallowed and the assignment repeated, so this
            // returns only once a set succeeds.
            while (true)
            {
                try
                {
                    Application.Visible = true;
                }
                catch
                {
                    continue;
                }

                break;
            }
        }

        public void AddDocument(string template)
        {
            CheckAcadInitialized();
            Document = Application.Documents.Add(template);
        }

        public void AddTextStyle(string styleName)
        {
            CheckDocInitilized();
            Document.TextStyles.Add(styleName);
        }

        public void AddLine(double[] p1, double[] p2)
        {
            CheckDocInitilized();
            Document.ModelSpace.AddLine(p1, p2);
        }

        public void AddText(string text, double[] insertionPoint, double height)
        {
            Document.ModelSpace.AddText(text, insertionPoint, height);
        }

        public double AddMText(double[] insertPoint, double width, string text, double height, string styleName, AcAttachmentPoint attachmentPoint)
        {
            CheckDocInitilized();

            // The text is created at the origin, and its real position is assigned only after the
            // attachment point, so insertPoint is the point that attachment anchors.
            var tempPoint = new double[3];
            dynamic mText = Document.ModelSpace.AddMText(tempPoint, width, text);

            mText.Height = height;

            if (!String.IsNullOrEmpty(styleName))
            {
                mText.StyleName = styleName;
            }

            mText.AttachmentPoint = attachmentPoint;

            mText.InsertionPoint = insertPoint;

            object max = null;
            object min = null;
            // The box corners come back as out objects holding double arrays, and index 1 is Y.
            // For example, min Y 2.0 and max Y 7.5 return 5.5, the text's height on the page.
            mText.GetBoundingBox(out min, out max);

            double minY = ((double[])min)[1];
            double maxY = ((double[])max)[1];

            return maxY - minY;
        }

        public BlockReference InsertBlock(double[] insertPoint, string blockPath, 
            double scaleX, double scaleY, double scaleZ, double rotationAngle)
        {
            CheckDocInitilized();
            var dynInstance = Document.ModelSpace.InsertBlock(insertPoint, blockPath, scaleX, scaleY, scaleZ, rotationAngle);
            // The late-bound COM reference is wrapped so callers get a typed object.
            return new BlockReference(dynInstance);
        }

        public Block GetBlockByName(string name)
        {
            return new Block(Document.Blocks.Item(name));
        }
    }
}
