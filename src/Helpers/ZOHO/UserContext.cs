using System;
using System.Collections.Generic;
using System.Linq;

namespace iService.Helpers.ZOHO
{
    /// <summary>
    /// Allows a user to work with Zoho CRM through his own context.
    /// </summary>
    public sealed class UserContext
    {
        #region Constructor

        internal UserContext(ZohoCrmClient client, ZohoUser user)
        {
            Client = client;
            // user is required; client is stored as given.
            User = user ?? throw new ArgumentNullException(nameof(user));
        }

        #endregion

        #region Properties

        private ZohoCrmClient Client { get; }

        /// <summary>
        /// Gets the user that the context pertains to.
        /// </summary>
        /// <value>
        /// The user.
        /// </value>
        public ZohoUser User { get; }

        #endregion

        #region Methods

        /// <summary>
        /// Inserts a new entity as the owner of that entity.
        /// </summary>
        /// <param name="record">The record.</param>
        /// <returns>
        /// A <see cref="ZohoInsertResponse" /> object.
        /// </returns>
        public ZohoInsertResponse InsertRecord<T>(T record)
            where T : ZohoEntity
        {
            if (record == null)
                throw new ArgumentNullException(nameof(record));

            // SMOWNERID is set to this user's id before the insert, so the record is created with
            // this user as its owner.
            record.SetValue("SMOWNERID", User.Id);
            return Client.InsertRecord<T>(record);
        }

        /// <summary>
        /// Inserts multiple records as the owner of those entities.
        /// </summary>
        /// <param name="records">The records.</param>
        /// <returns>
        /// A <see cref="ZohoInsertResponse" /> object.
        /// </returns>
        public ZohoInsertResponse InsertRecords<T>(IEnumerable<T> records)
            where T : ZohoEntity
        {
            // Materializing once sets the owner on the same instances that are sent; a null
            // records argument makes ToList throw.
            var recordList = records.ToList();
            foreach (var record in recordList)
                record.SetValue("SMOWNERID", User.Id);

            return Client.InsertRecords<T>(recordList);
        }

        /// <summary>
        /// Makes the user the owner of an existing record.
        /// </summary>
        /// <param name="record">The record.</param>
        /// <returns>
        /// The result of the update.
        /// </returns>
        public bool GetOwnership<T>(T record)
            where T : ZohoEntity
        {
            // Ownership changes through a plain update carrying the new owner id; the result is
            // the client's update result.
            record.SetValue("SMOWNERID", User.Id);
            return Client.UpdateRecord<T>(record);
        }

        #endregion
    }
}
