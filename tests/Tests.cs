/*
 * Checks the wrapper against the plain-list document model: xUnit builds a new Tests instance for
 * each test, so each test starts with its own application and one document from acad.dwt, then
 * reads back what landed in model space and the block table.
 */
using System;
using System.Linq;
using AutoCADWrapper;
using Xunit;

public class Tests
{
    private readonly AcadApplication _application = new AcadApplication();
    private readonly AcadWrapper _acad = new AcadWrapper();

    public Tests()
    {
        // Application must be set first; the guard test shows AddDocument throwing
        // ArgumentException without it.
        _acad.Application = _application;
        _acad.AddDocument("acad.dwt");
    }

    private AcadDocument Document => (AcadDocument)_acad.Document;

    [Fact]
    public void MessageFilterRetriesOnlyRetryLater()
    {
        var filter = new MessageFilter();
        // Reject type 2 is retry-later and gets a 99 ms wait; type 1 gets -1, which cancels the
        // call.
        Assert.Equal(99, filter.RetryRejectedCall(IntPtr.Zero, 0, 2));
        Assert.Equal(-1, filter.RetryRejectedCall(IntPtr.Zero, 0, 1));
    }

    [Fact]
    public void GuardsThrowBeforeApplicationAndDocument()
    {
        var acad = new AcadWrapper();
        Assert.Throws<ArgumentException>(() => acad.AddDocument("acad.dwt"));
        acad.Application = _application;
        Assert.Throws<ArgumentException>(() => acad.AddLine(new double[3], new double[3]));
    }

    [Fact]
    public void MakeAcadVissibleRetriesWhileBusy()
    {
        // Three rejections, each throwing COMException, must all be retried before Visible reads
        // true.
        _application.BusyCalls = 3;
        _acad.MakeAcadVissible();
        Assert.True(_application.Visible);
    }

    [Fact]
    public void AddsDocumentTextStyleLineAndText()
    {
        _acad.AddTextStyle("Notes");
        _acad.AddLine(new double[] { 1, 2, 0 }, new double[] { 3, 4, 0 });
        _acad.AddText("Title", new double[3], 2.5);
        Assert.Equal("acad.dwt", Document.Template);
        Assert.Equal("Notes", Document.TextStyles.Single());
        var line = (AcadLine)Document.ModelSpace[0];
        // Concat checks both points as one sequence: start 1,2,0 then end 3,4,0.
        Assert.Equal(new double[] { 1, 2, 0, 3, 4, 0 }, line.StartPoint.Concat(line.EndPoint));
        var text = (AcadText)Document.ModelSpace[1];
        Assert.Equal("Title", text.TextString);
        Assert.Equal(2.5, text.Height);
    }

    [Fact]
    public void AddMTextSetsTheMTextAndMeasuresItsHeight()
    {
        var point = new double[] { 10, 20, 0 };
        // Two lines split at \P, each 2.5 high, measure 5.0.
        Assert.Equal(5.0, _acad.AddMText(point, 40, "First\\PSecond", 2.5, "Notes", AcAttachmentPoint.acAttachmentPointBottomCenter));
        var mText = (AcadMText)Document.ModelSpace[0];
        Assert.Equal("Notes", mText.StyleName);
        Assert.Equal(AcAttachmentPoint.acAttachmentPointBottomCenter, mText.AttachmentPoint);
        // Same, not Equal: the point array is passed on without being copied.
        Assert.Same(point, mText.InsertionPoint);
        // A null style name leaves the MText's default, Standard.
        _acad.AddMText(point, 40, "One line", 2.5, null, AcAttachmentPoint.acAttachmentPointTopLeft);
        Assert.Equal("Standard", ((AcadMText)Document.ModelSpace[1]).StyleName);
    }

    [Fact]
    public void InsertBlockReturnsAWorkingReference()
    {
        var reference = _acad.InsertBlock(new double[] { 1, 2, 0 }, "blocks/Door.dwg", 1, 1, 1, 0);
        Assert.Equal("Door", reference.Name);
        Assert.Equal(new double[] { 1, 2, 0 }, reference.InsertionPoint);
        reference.Name = "Window";
        // A four-element point keeps only its first three values, 3,4,5.
        reference.SetInsertionPoint(new double[] { 3, 4, 5, 6 });
        Assert.Equal("Window", reference.Name);
        Assert.Equal(new double[] { 3, 4, 5 }, reference.InsertionPoint);
        ((AcadBlockReference)Document.ModelSpace[0]).Attributes.AddRange(new[] { "D1", "Oak" });
        Assert.Equal(2, reference.GetAttributes().Count());
    }

    [Fact]
    public void GetBlockByNameReadsTheDefinitionsEntities()
    {
        _acad.InsertBlock(new double[3], "blocks/Door.dwg", 1, 1, 1, 0);
        // The line is added to the definition after insertion, and GetBlockByName still finds it.
        Document.Blocks.Item("Door").AddLine(new double[3], new double[3]);
        Assert.Single(_acad.GetBlockByName("Door").GetEntities());
    }
}
