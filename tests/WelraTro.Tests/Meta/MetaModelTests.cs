/*
 * Exercises the meta model: loading from XML, wiring links between dimensions, save round trips,
 * cloning, keyed encryption, link creation, editing helpers, template expansion and the token
 * replacer. SampleXml describes two fact sets that share Period, a Customer to Region to Country
 * chain and a tree dimension. Load deserializes it and then runs Fixup, after which links hold
 * dimension objects. Save writes a model back with XmlUtils, so a load and a save can be compared
 * as text.
 */
using System;
using System.IO;
using System.Linq;
using WelraTro.Framework.Meta;
using WelraTro.Toolkit;
using Xunit;

namespace WelraTro.Tests.Meta
{
    public class MetaModelTests
    {
        /// <summary>
        /// The Sales link to Period has no fromAttrs or toAttrs, unlike the Customer link. Period's
        /// Year is Long, which a later check parses past the int range.
        /// </summary>
        internal const string SampleXml = @"<Model name=""Sample"" defaultSchema=""dbo"">
  <RootModules><MetaModule name=""Sales"" /></RootModules>
  <MetaDimensions>
    <MetaDimension name=""Sales"" dimtype=""Factset"" basedOn=""dbo.Sales"" inModuleNames=""Sales"">
      <DimensionAttributes>
        <DimensionAttribute name=""CustomerId"" formula=""CustomerId"" attributeType=""ForeignKey"" />
        <DimensionAttribute name=""PeriodId"" formula=""PeriodId"" attributeType=""ForeignKey"" />
        <DimensionAttribute name=""Amount"" formula=""Amount"" attributeType=""Measure"" dataType=""Money"" />
        <DimensionAttribute name=""Quantity"" formula=""Qty"" attributeType=""Measure"" dataType=""Number"" />
      </DimensionAttributes>
      <Links>
        <Link name=""Customer"" from=""Sales"" to=""Customer"" fromAttrs=""CustomerId"" toAttrs=""Id"" isDefault=""true"" formula=""[Sales].[CustomerId] = [Customer].[Id]"" />
        <Link name=""Period"" from=""Sales"" to=""Period"" isDefault=""true"" formula=""[Sales].[PeriodId] = [Period].[Id]"" />
      </Links>
    </MetaDimension>
    <MetaDimension name=""Budget"" dimtype=""Factset"" basedOn=""dbo.Budget"">
      <DimensionAttributes>
        <DimensionAttribute name=""PeriodId"" formula=""PeriodId"" attributeType=""ForeignKey"" />
        <DimensionAttribute name=""Amount"" formula=""Amount"" attributeType=""Measure"" dataType=""Money"" />
      </DimensionAttributes>
      <Links>
        <Link name=""Period"" from=""Budget"" to=""Period"" isDefault=""true"" formula=""[Budget].[PeriodId] = [Period].[Id]"" />
      </Links>
    </MetaDimension>
    <MetaDimension name=""Customer"" dimtype=""BaseDimension"" basedOn=""dbo.Customer"">
      <DimensionAttributes>
        <DimensionAttribute name=""Id"" formula=""Id"" attributeType=""PrimaryKey"" lookupDisplay=""1"" />
        <DimensionAttribute name=""Name"" formula=""Name"" dataType=""Text"" lookupDisplay=""2"" />
        <DimensionAttribute name=""RegionId"" formula=""RegionId"" />
      </DimensionAttributes>
      <Links>
        <Link name=""Region"" from=""Customer"" to=""Region"" isDefault=""true"" formula=""[Customer].[RegionId] = [Region].[Id]"" />
      </Links>
    </MetaDimension>
    <MetaDimension name=""Region"" dimtype=""BaseDimension"" basedOn=""dbo.Region"">
      <DimensionAttributes>
        <DimensionAttribute name=""Id"" formula=""Id"" attributeType=""PrimaryKey"" />
        <DimensionAttribute name=""CountryId"" formula=""CountryId"" />
      </DimensionAttributes>
      <Links>
        <Link name=""Country"" from=""Region"" to=""Country"" isDefault=""true"" formula=""[Region].[CountryId] = [Country].[Id]"" />
      </Links>
    </MetaDimension>
    <MetaDimension name=""Country"" dimtype=""BaseDimension"" basedOn=""dbo.Country"">
      <DimensionAttributes><DimensionAttribute name=""Id"" formula=""Id"" attributeType=""PrimaryKey"" /></DimensionAttributes>
    </MetaDimension>
    <MetaDimension name=""Period"" dimtype=""PeriodDimension"" basedOn=""dbo.Period"">
      <DimensionAttributes>
        <DimensionAttribute name=""Id"" formula=""Id"" attributeType=""PrimaryKey"" />
        <DimensionAttribute name=""Year"" formula=""Year"" dataType=""Long"" />
      </DimensionAttributes>
    </MetaDimension>
    <MetaDimension name=""CustomerTree"" dimtype=""TreeDimension"" basedOn=""dbo.CustomerTree"">
      <DimensionAttributes>
        <DimensionAttribute name=""Id"" formula=""Id"" attributeType=""PrimaryKey"" treetype=""Id"" />
        <DimensionAttribute name=""ParentId"" formula=""ParentId"" treetype=""ParentId"" />
        <DimensionAttribute name=""Level"" formula=""Level"" treetype=""LevelNo"" />
      </DimensionAttributes>
    </MetaDimension>
  </MetaDimensions>
</Model>";

        internal static MetaModel Load(string xml = SampleXml)
        {
            var model = XmlUtils.Deserialize<MetaModel>(new StringReader(xml));
            model.Fixup();
            return model;
        }

        private static string Save(MetaModel model)
        {
            var writer = new StringWriter();
            XmlUtils.Serialize(model, typeof(MetaModel), writer, false);
            return writer.ToString();
        }

        [Fact]
        public void ModelLoadsWiresLinksAndSavesUnchanged()
        {
            var model = Load();
            var sales = model.FindDimension("Sales");
            var customer = model.FindDimension("Customer");
            // Same object, not just equal: after Fixup the link's target is the model's own
            // Customer dimension, and Customer records the link back from Sales.
            Assert.Same(customer, model.FindLinkByName("Sales", "Customer").ToDimension);
            Assert.Contains(customer.ReverseLinks.Cast<Link>(), l => l.FromDimension == sales);
            Assert.Equal(DataType.Money, model.FindAttribute("Sales", "Amount").DataType);
            // 5000000000 exceeds Int32, so this passes only if Long maps to a 64-bit type.
            Assert.Equal(5000000000L, Convert.ChangeType("5000000000", model.FindAttribute("Period", "Year").DataType.ToType(), System.Globalization.CultureInfo.InvariantCulture));
            // Number maps to decimal, so "0.1" must come back exactly as 0.1m.
            Assert.Equal(0.1m, Convert.ChangeType("0.1", DataType.Number.ToType(), System.Globalization.CultureInfo.InvariantCulture));
            // PeriodDimension returns the Period dimension, the only one in the sample with
            // dimtype PeriodDimension.
            Assert.Same(model.FindDimension("Period"), model.PeriodDimension);

            var xml = Save(model);
            // Comparing a second save with the first checks that a load and save adds, drops and
            // reorders nothing.
            Assert.Equal(xml, Save(Load(xml)));
        }

        [Fact]
        public void ModelClonesAndEncryptsWithKey()
        {
            var model = Load();
            // The clone takes the new name and has its own dimension objects, and its links point
            // at the clone's dimensions, not the source's.
            var clone = MetaModel.Clone(model, "Copy");
            Assert.Equal("Copy", clone.Name);
            Assert.NotSame(model.FindDimension("Sales"), clone.FindDimension("Sales"));
            Assert.Same(clone.FindDimension("Customer"), clone.FindLinkByName("Sales", "Customer").ToDimension);

            // CustomerId appears in both attribute names and formulas, yet it appears nowhere in
            // the stored text of the encrypted model.
            var stored = Save(model.Encrypt("secret"));
            Assert.DoesNotContain("CustomerId", stored);
            // Decrypting with the same key restores the dimension count and the link formula text.
            var decrypted = Load(stored).Decrypt("secret");
            Assert.Equal(model.MetaDimensions.Count, decrypted.MetaDimensions.Count);
            Assert.Equal("[Sales].[CustomerId] = [Customer].[Id]", decrypted.FindLinkByName("Sales", "Customer").Formula);
        }

        [Theory]
        [InlineData("Id", "Sales", "Customer", "Sales.Id = Customer.Id")]
        [InlineData("CustomerId", "Customer", "Sales", "Sales.CustomerId = Customer.CustomerId")]
        public void CreateLinkPointsAtTheDimensionOwningTheKeys(string column, string from, string to, string formula)
        {
            var model = Load();
            // Whichever dimension owns the key column becomes the link's target. Customer has Id,
            // so the link runs Sales to Customer; CustomerId belongs to Sales, so it runs Customer
            // to Sales. The formula keeps the argument order, Sales first, in both cases.
            var link = model.CreateLink(model.FindDimension("Sales"), model.FindDimension("Customer"), new[] { column });
            Assert.Equal(from, link.FromDimension.Name);
            Assert.Equal(to, link.ToDimension.Name);
            Assert.Equal(formula, link.Formula);
        }

        [Fact]
        public void EditingCallsCreateFindAndReplace()
        {
            var model = Load();
            // The new dimension and attribute are registered at once, so the find methods return
            // them right away.
            var store = model.CreateDimension("Store");
            var code = model.CreateAttribute(store, "Code");
            code.Formula = "{DataSource.Schema}.{prefix}Code";
            code.Description = "{prefix}";
            Assert.Same(store, model.FindDimension("Store"));
            Assert.NotNull(model.FindAttribute("Store.Code"));
            // Sales and Customer share a link; the new Store has none, so it is connected to
            // nothing.
            Assert.True(model.AreConnected(model.FindDimension("Sales"), model.FindDimension("Customer")));
            Assert.False(model.AreConnected(store, model.FindDimension("Customer")));

            model.GlobalReplace(new NameValueItemReplacer(new[] { new NameValueItem("prefix", "st_"), new NameValueItem("DataSource.Schema", "dbo") }), false);
            // The formula gets only DataSource.Schema filled and keeps {prefix}, while the
            // description gets prefix filled as st_.
            Assert.Equal("dbo.{prefix}Code", code.Formula);
            Assert.Equal("st_", code.Description);
        }

        [Fact]
        public void TemplatesExpandOncePerFreeDimension()
        {
            var model = Load();
            // The name and BasedOn carry {Index} and {Code} tokens, to be filled from each free
            // dimension.
            var template = model.CreateDimensionTemplate("Free{Index}");
            template.BasedOn = "dbo.Free_{Code}";
            template.SequenceNumber = -10;
            model.CreateAttribute(template, "Code");
            var free = new[] { new FreeDimensionInfo("1", "", 1, "K", "Kind", Visibility.Always), new FreeDimensionInfo("2", "", 2, "S", "Size", Visibility.Always) };
            // Two free dimensions give two copies, Free1 and Free2. Free2's BasedOn takes its code
            // S, and its sequence number is 11 even though the template's is -10.
            model.ExpandTemplates("ACME", free, false);

            Assert.Equal("dbo.Free_S", model.FindDimension("Free2").BasedOn);
            Assert.Equal(11, model.FindDimension("Free2").SequenceNumber);
            Assert.NotNull(model.FindAttribute("Free1", "Code"));
        }

        [Fact]
        public void PropertyValuesRoundTripNullAndEnumValues()
        {
            // A null, an enum and a string entry check that each value comes back with its type
            // and its nullness.
            var values = new PropertyValuesDictionary { ["Description"] = null, ["AttributeType"] = DimensionAttributeType.Measure, ["Formula"] = "Qty" };
            var serializer = new System.Xml.Serialization.XmlSerializer(typeof(PropertyValuesDictionary));
            var writer = new StringWriter();
            serializer.Serialize(writer, values);

            var read = (PropertyValuesDictionary)serializer.Deserialize(new StringReader(writer.ToString()));
            Assert.Null(read["Description"]);
            Assert.Equal(DimensionAttributeType.Measure, read["AttributeType"]);
            Assert.Equal("Qty", read["Formula"]);
        }

        /// <summary>
        /// Only whole {name} tokens with a known name are replaced. An unknown token, an unclosed
        /// brace and a token with a brace nested inside are left as they are, and empty text stays
        /// empty.
        /// </summary>
        [Theory]
        [InlineData("{a}-{b}", "A-{b}")]
        [InlineData("x{a", "x{a")]
        [InlineData("{a{b}c}", "{a{b}c}")]
        [InlineData("", "")]
        public void ReplacerFillsKnownTokensOnly(string text, string expected)
        {
            Assert.Equal(expected, new NameValueItemReplacer(new[] { new NameValueItem("a", "A") }).Replace(text));
        }

        [Fact]
        public void ReplacerHandsTokensItCannotResolveToTheExtraParser()
        {
            // With a fallback, the name of an unresolved token, without braces, is passed to it,
            // and its result replaces the whole token.
            Assert.Equal("1-<b>", new NameValueItemReplacer(new[] { new NameValueItem("a", "1") }).Replace("{a}-{b}", token => "<" + token + ">"));
        }
    }
}
