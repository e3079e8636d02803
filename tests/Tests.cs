using System;
using AutoCADWrapper;
using Xunit;

public class Tests
{
    [Fact]
    public void MessageFilterRetriesOnlyRetryLater()
    {
        var filter = new MessageFilter();
        Assert.Equal(99, filter.RetryRejectedCall(IntPtr.Zero, 0, 2));
        Assert.Equal(-1, filter.RetryRejectedCall(IntPtr.Zero, 0, 1));
    }

    [Fact]
    public void GuardsThrowBeforeApplicationAndDocument()
    {
        var acad = new AcadWrapper();
        Assert.Equal("Application", Assert.Throws<ArgumentException>(() => acad.AddDocument("acad.dwt")).ParamName);
        acad.Application = new object();
        Assert.Equal("Document", Assert.Throws<ArgumentException>(() => acad.AddLine(new double[3], new double[3])).ParamName);
    }
}
