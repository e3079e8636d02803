// A stand-in for AutoCAD's automation objects, for running the library without AutoCAD: only the
// members that the library calls, keeping what they are given in plain lists.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using AutoCADWrapper;

public class AcadApplication
{
    public readonly AcadDocuments Documents = new AcadDocuments();
    // How many more times setting Visible is rejected, as while AutoCAD is busy.
    public int BusyCalls;
    private bool _visible;

    public bool Visible
    {
        get
        {
            return _visible;
        }
        set
        {
            if (BusyCalls > 0)
            {
                BusyCalls--;
                throw new COMException("Call was rejected by callee.");
            }

            _visible = value;
        }
    }
}

public class AcadDocuments : List<AcadDocument>
{
    public AcadDocument Add(string template)
    {
        var document = new AcadDocument { Template = template };
        Add(document);
        return document;
    }
}

public class AcadDocument
{
    public string Template;
    public readonly List<string> TextStyles = new List<string>();
    public readonly AcadBlocks Blocks = new AcadBlocks();
    public readonly AcadBlock ModelSpace;

    public AcadDocument()
    {
        ModelSpace = new AcadBlock(Blocks);
    }
}

public class AcadBlocks : Dictionary<string, AcadBlock>
{
    public AcadBlock Item(string name)
    {
        return this[name];
    }
}

// Model space or a block definition: its entities, in the order they were added.
public class AcadBlock : List<object>
{
    private readonly AcadBlocks _blocks;

    public AcadBlock(AcadBlocks blocks)
    {
        _blocks = blocks;
    }

    public AcadLine AddLine(double[] startPoint, double[] endPoint)
    {
        return Append(new AcadLine { StartPoint = startPoint, EndPoint = endPoint });
    }

    public AcadText AddText(string textString, double[] insertionPoint, double height)
    {
        return Append(new AcadText { TextString = textString, InsertionPoint = insertionPoint, Height = height });
    }

    public AcadMText AddMText(double[] insertionPoint, double width, string textString)
    {
        return Append(new AcadMText { InsertionPoint = insertionPoint, Width = width, TextString = textString });
    }

    // Defines the block under the file's name when it is not defined yet; the file is not read.
    public AcadBlockReference InsertBlock(double[] insertionPoint, string path, double xScale, double yScale, double zScale, double rotation)
    {
        var name = Path.GetFileNameWithoutExtension(path);
        if (!_blocks.ContainsKey(name))
        {
            _blocks.Add(name, new AcadBlock(_blocks));
        }

        return Append(new AcadBlockReference { Name = name, InsertionPoint = insertionPoint });
    }

    private T Append<T>(T entity)
    {
        Add(entity);
        return entity;
    }
}

public class AcadLine
{
    public double[] StartPoint;
    public double[] EndPoint;
}

public class AcadText
{
    public string TextString;
    public double[] InsertionPoint;
    public double Height;
}

public class AcadMText : AcadText
{
    public double Width;
    public string StyleName = "Standard";
    public AcAttachmentPoint AttachmentPoint = AcAttachmentPoint.acAttachmentPointTopLeft;

    // The box around the lines (split at \P), its top left corner at the insertion point.
    public void GetBoundingBox(out object minPoint, out object maxPoint)
    {
        var height = Height * TextString.Split(new[] { "\\P" }, StringSplitOptions.None).Length;
        minPoint = new[] { InsertionPoint[0], InsertionPoint[1] - height, InsertionPoint[2] };
        maxPoint = new[] { InsertionPoint[0] + Width, InsertionPoint[1], InsertionPoint[2] };
    }
}

public class AcadBlockReference
{
    public string Name;
    public double[] InsertionPoint;
    public readonly List<object> Attributes = new List<object>();

    public object[] GetAttributes()
    {
        return Attributes.ToArray();
    }
}
