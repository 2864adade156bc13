// Stand-in for the platform assembly that holds namespace Zentevik.EvvaVex.Public.Interfaces.DataAccess.Query:
// only the members this library calls, declared in the shape its callers use.
using System;
using System.Collections;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject;

namespace Zentevik.EvvaVex.Public.Interfaces.DataAccess.Query
{
    public partial interface IDataQuery
    {
        /// <summary>The object type the query selects.</summary>
        string ObjectType { get; set; }

        /// <summary>The selection condition.</summary>
        IDataQueryExpression Expression { get; set; }

        /// <summary>The sort attributes (IDataSortAttribute elements), or null.</summary>
        IList SortAttributes { get; set; }
    }

    public partial interface IDataQueryEvaluate
    {
        IList Evaluate(IDataQuery query);

        IList EvaluateRestrictedDomain(IDataQuery query, IList domain);
    }

    public partial interface IDataQueryExpression
    {
    }

    public partial interface IDataQueryExpressionFactory
    {
        /// <summary>The attribute <paramref name="tag"/> equals <paramref name="value"/>.</summary>
        IDataQueryExpression Equals(uint tag, IDataAttributeValue value);

        IDataQueryExpression Not(IDataQueryExpression expression);

        IDataQueryExpression And(IDataQueryExpression left, IDataQueryExpression right);

        IDataQueryExpression Or(IDataQueryExpression left, IDataQueryExpression right);

        IDataQueryExpression AlwaysTrue();
    }

    public partial interface IDataQueryExpressionMatch
    {
        bool Matches(IHierarchicalDataObject dataObject);
    }

    public partial interface IDataQueryItemsFactory
    {
        IDataQuery CreateDataQuery();
    }

    public partial interface IGetDataQueryExpressionFactory
    {
        IDataQueryExpressionFactory DataQueryExpressionFactory { get; }
    }

}
