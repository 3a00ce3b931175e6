/*
 * Checks that one element can carry an element-template reference and a detail-symbol style
 * reference at once, and that removing one leaves the other in place. The element comes from a
 * one-line design file, and its ref pointer comes from IElementRef.For; both helpers' Set,
 * GetTemplateReference and Remove calls then work on that pointer.
 */
using System;
using Bentley;
using Bentley.MicroStation.Templates.Support;
using HostStandIn;
using Xunit;

// Job 7: the XAttribute links between an element and its element template or detail-symbol style.
public class XAttributeLinkTests
{
    [Fact]
    public void TemplateAndStyleReferencesAreKeptOnTheElementApart()
    {
        Session.ActiveFile = DesignFile.Parse("element Line id=7 0,0 1,1");
        IntPtr elemRef = IElementRef.For(Session.ActiveModel.Elements[0]);

        // Before any Set the reading gives 0, which is how a missing reference shows.
        Assert.Equal(0UL, TemplateReferenceAttributes.GetTemplateReference(elemRef));
        Assert.Equal(0, TemplateReferenceAttributes.Set(elemRef, 42));
        Assert.Equal(0, DetailSymbolRefXAttrUtils.Set(elemRef, 9));
        Assert.Equal(42UL, TemplateReferenceAttributes.GetTemplateReference(elemRef));
        Assert.Equal(9UL, DetailSymbolRefXAttrUtils.GetTemplateReference(elemRef));

        Assert.Equal(0, TemplateReferenceAttributes.Remove(elemRef));
        Assert.Equal(0UL, TemplateReferenceAttributes.GetTemplateReference(elemRef));
        Assert.Equal(9UL, DetailSymbolRefXAttrUtils.GetTemplateReference(elemRef));
        Assert.NotEqual(0, TemplateReferenceAttributes.Remove(elemRef));   // nothing left to remove
    }
}
