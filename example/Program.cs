/*
 * Drives one session end to end: an application that rejects its first two Visible sets is made
 * visible, a document is opened from a template, a style, line, text, MText and block are added,
 * and the document, reference and block definition are printed.
 */
using System;
using System.Linq;
using AutoCADWrapper;

class Program
{
    static void Main()
    {
        // With AutoCAD on Windows, acad.CreateInstance("AutoCAD.Application") sets Application.
        var acad = new AcadWrapper { Application = new AcadApplication { BusyCalls = 2 } };
        acad.MakeAcadVissible();
        // Must come before the drawing calls: the tests show AddLine throwing ArgumentException
        // while no document exists.
        acad.AddDocument("acad.dwt");
        acad.AddTextStyle("Notes");
        acad.AddLine(new double[3], new double[] { 100, 50, 0 });
        acad.AddText("Title", new double[] { 0, 60, 0 }, 5);
        AcadDocument document = acad.Document;
        Console.WriteLine($"Visible: {acad.Application.Visible}; {document.Template}: style {document.TextStyles[0]}, {document.ModelSpace.Count} entities");
        // Two lines split at \P, each 2.5 high, measure 5.
        Console.WriteLine("MText height: " + acad.AddMText(new double[] { 0, 90, 0 }, 80, "One\\PTwo", 2.5, "Notes", AcAttachmentPoint.acAttachmentPointTopLeft));
        var reference = acad.InsertBlock(new double[3], "blocks/Door.dwg", 1, 1, 1, 0);
        reference.SetInsertionPoint(new double[] { 20, 30, 0 });
        // Stand for what the block's drawing file holds.
        ((AcadBlockReference)document.ModelSpace.Last()).Attributes.Add("D1");
        document.Blocks.Item("Door").AddLine(new double[3], new double[] { 0, 90, 0 });
        Console.WriteLine($"Block {reference.Name} at {string.Join(",", reference.InsertionPoint)}: {reference.GetAttributes().Count()} attribute(s)");
        Console.WriteLine($"Block Door: {acad.GetBlockByName("Door").GetEntities().Count()} entities");
    }
}
