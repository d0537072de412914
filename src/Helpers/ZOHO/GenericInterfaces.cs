using System.Linq;

namespace iService.Helpers.ZOHO
{
    /// <summary>
    /// Filters for which CRM users are returned by a user query.
    /// </summary>
    public enum UserType
    {
        /// <summary>
        ///<para>Returns all the active and deactive users in your CRM account.</para>
        /// </summary>
        AllUsers,


        /// <summary>
        ///<para>Returns all the active users of an organisation.</para>
        /// </summary>
        ActiveUsers,


        /// <summary>
        ///<para>Returns deactive users.</para>
        /// </summary>
        DeactiveUsers,


        /// <summary>
        ///<para>Returns the active users with Administrator type.</para>
        /// </summary>
        AdminUsers,


        /// <summary>
        ///<para>Returns only the confirmed users with Administrator type.</para>
        /// </summary>
        ActiveConfirmedAdmins
    }
    /// <summary>
    /// How inserts treat duplicate records. The numeric values are explicit, so reordering the
    /// members does not change them.
    /// </summary>
    public enum InsertDuplicateCheck
    {
        /// <summary>
        /// <para>Add record automatically if no matches are found. This is the default value.</para>
        /// </summary>
        None = 0,


        /// <summary>
        /// <para>Rejects an insert request if duplicates are found.</para>
        /// </summary>
        ThrowError = 1,


        /// <summary>
        /// <para>Updates the existing record if duplicates are found.</para>
        /// </summary>
        Update = 2
    }
    /// <summary>
    /// Kinds of CRM fields. The comment on Text describes fixed-decimal numeric fields.
    /// </summary>
    public enum FieldType
    {
        /// <summary>
        ///<para>Represents fields that look up other CRM records.</para>
        ///<para>For instance - Contact Name in a Deal's contact look up field.</para>
        /// </summary>
        Lookup,


        /// <summary>
        ///<para>Represents the date fields present in the CRM</para>
        ///<para>For instance - Closing date in a Deal.</para>
        /// </summary>
        Date,


        /// <summary>
        ///<para>Represents the numeric fields that are currency based.</para>
        ///<para>For instance - Amount field present in a Deal.</para>
        /// </summary>
        Currency,


        /// <summary>
        ///<para>Represents the numeric fields that require a fixed number of decimals.</para>
        ///<para>For instance - Percent field present in a Product.</para>
        /// </summary>
        Text,


        /// <summary>
        ///<para>Represents predefined list of values.</para>
        ///<para>For instance - Sales Stage field in a Deal.</para>
        /// </summary>
        PickList,


        /// <summary>
        ///<para>Represents the field that stores the Name of the record owner.</para>
        ///<para>For instance - Deal owner.</para>
        /// </summary>
        OwnerLookup,


        /// <summary>
        ///<para>The contents of the textarea present in the CRM</para>
        ///<para>For Instance - Description field present in a Deal.</para>
        /// </summary>
        TextArea
    }
    /// <summary>
    /// Sort direction for record queries. Default comes after the two explicit directions.
    /// </summary>
    public enum SortOrder
    {
        /// <summary>
        /// <para>Sorts the records in ascending order</para>
        /// </summary>
        Ascending,


        /// <summary>
        /// <para>Sorts the records in descending order</para>
        /// </summary>
        Descending,

        /// <summary>
        /// Leaves the sort order unspecified.
        /// </summary>
        Default
    }
    /// <summary>
    /// Comparison operators used in CRM search criteria.
    /// </summary>
    public enum ConditionOperator
    {
        /// <summary>
        /// <para>If this condition is matched then records with equal value will be returned</para>
        /// </summary>
        Is,


        /// <summary>
        /// <para>If this condition is matched then records with unequal value will be returned</para>
        /// </summary>
        IsNot,


        /// <summary>
        /// <para>If this condition is matched then records having this criteria value contained in the given word will be returned</para>
        /// </summary>
        Contains,


        /// <summary>
        /// <para>If this condition is matched then records not-having this criteria value in the given word will be returned</para>
        /// </summary>
        NotContains,


        /// <summary>
        /// <para>If this condition is matched then records having this criteria value at the start of the given word will be returned</para>
        /// </summary>
        StartsWith,

        /// <summary>
        /// <para>If this condition is matched then records having this criteria value at the end of the given word will be returned</para>
        /// </summary>
        EndsWith,


        /// <summary>
        /// <para>If this condition is matched then records lesser than the given value will be returned</para>
        /// </summary>
        LesserThan,


        /// <summary>
        /// <para>If this condition is matched then records greater than the given value will be returned</para>
        /// </summary>
        GreaterThan,


        /// <summary>
        /// <para>If this condition is matched then records lesser than or equal to the given value will be returned</para>
        /// </summary>
        LesserOrEqualsThan,


        /// <summary>
        /// <para>If this condition is matched then records greater than or equal to the given value will be returned</para>
        /// </summary>
        GreaterOrEqualThan
    }
}
