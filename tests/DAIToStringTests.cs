/*
 * Checks the DAIToString text forms used for logging. Attributes are named through the dictionary
 * with patient values hidden, values carry a type prefix, and a query is written as SQL-like text
 * with its condition hidden and its sort attributes named. The class belongs to the Configuration
 * collection, so xUnit does not run it in parallel with other classes of that collection while it
 * reads the configuration repository and the anonymization setting.
 */
using System.Collections;
using Xunit;
using Zentevik.EvvaVex.Private.Base.Utilities.Brokering;
using Zentevik.EvvaVex.Private.Base.Utilities.Config;
using Zentevik.EvvaVex.Private.Base.Utilities.DataAccess;
using Zentevik.EvvaVex.Private.Interfaces.Utilities;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.Query;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.Repository;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Tests
{
    [Collection("Configuration")]
    public class DAIToStringTests
    {
        private const uint PatientName = 0x00100010u;
        private const uint PatientSize = 0x00101020u;

        [Fact]
        public void DAIToString_NamesAttributesFromTheDictionaryAndHidesPatientValues()
        {
            IDataObject patient = DataItemsFactoryUtil.CreateDataObject("Patient", DAIDictionaryUtil.PIIMDictionary, "DEFAULT");
            DataItemsFactoryUtil.SetIString((IDataObjectWriteAccess)patient, PatientName, "Doe^John");
            DataItemsFactoryUtil.SetIDouble((IDataObjectWriteAccess)patient, PatientSize, 1.75);

            // Hiding depends on LogPatientInfo being false, so that is asserted first. The
            // single-value composers below print the value either way.
            Assert.False(PatientAnonymization.LogPatientInfo);
            Assert.Equal("PatientName == {Filtered}", DAIToString.ComposeDataAttributeToString(patient.GetAttribute(PatientName)));
            Assert.Equal("(IString)Doe^John", DAIToString.ComposeStringAttributeValueToString((IString)patient.GetAttributeValue(PatientName)));
            Assert.Equal("(IDouble)1.75", DAIToString.ComposeDoubleAttributeValueToString((IDouble)patient.GetAttributeValue(PatientSize)));
        }

        [Fact]
        public void ComposeDataQueryToString_WritesTheTypeTheHiddenConditionAndTheSortOrderByName()
        {
            // The query and its Equals expression come from a connection to a configuration
            // repository, which is initialised with null before connecting.
            IDataRepository repository = Factory.CreateConfigRepository();
            repository.Init(null);
            IDataRepositoryConnection connection = repository.ConnectToRepository();
            IDataQuery query = ((IDataQueryItemsFactory)connection).CreateDataQuery();
            query.ObjectType = "Patient";
            query.Expression = ((IGetDataQueryExpressionFactory)connection).DataQueryExpressionFactory.Equals(
                PatientName, DataItemsFactoryUtil.CreateIString("Doe^John", null));
            // Sort order 1 writes DESC and 0 writes nothing. A tag the dictionary lacks is written
            // as its group,element text in brackets.
            query.SortAttributes = new ArrayList { new SortAttribute(PatientName, 1), new SortAttribute(PatientSize, 0), new SortAttribute(0x7777AAAAu, 1) };
            string eol = SystemConstants.eol;

            Assert.Equal(eol + "SELECT * FROM Patient" + eol + "WHERE {Filtered}" + eol + "ORDER BY PatientName DESC, PatientSize, (7777,AAAA) DESC;" + eol,
                DAIToString.ComposeDataQueryToString(query, DAIDictionaryUtil.PIIMDictionary));
            Assert.Equal("PatientName DESC", DAIToString.ComposeDataSortAttributeToString((IDataSortAttribute)query.SortAttributes[0]));
            Assert.Equal("PatientSize", DAIToString.ComposeDataSortAttributeToString((IDataSortAttribute)query.SortAttributes[1]));
            query.Expression = null;
            query.SortAttributes = new ArrayList();
            // Without a condition or sort attributes, the WHERE and ORDER BY lines are left out
            // and the semicolon follows the type.
            Assert.Equal(eol + "SELECT * FROM Patient;" + eol, DAIToString.ComposeDataQueryToString(query, DAIDictionaryUtil.PIIMDictionary));
        }

        /// <summary>A sort attribute as the query's caller hands it in.</summary>
        private sealed class SortAttribute : IDataSortAttribute
        {
            public SortAttribute(uint tag, int sortOrder)
            {
                Tag = tag;
                SortOrder = sortOrder;
            }

            public uint Tag { get; }

            public int SortOrder { get; }
        }
    }
}
