/*
 * An exception built from a response, taking that response's message and error code. The code is
 * written to and read from serialization data under the key ErrorCode.
 */
using System;
using System.Runtime.Serialization;

namespace iService.Helpers.ZOHO
{
   [Serializable]
   public sealed class ZohoResponseException : Exception
   {
      internal ZohoResponseException(ZohoResponse response) : base(response.Message)
      {
         this.ErrorCode = response.Code;
      }
      internal ZohoResponseException(SerializationInfo info, StreamingContext context)
      {
         this.ErrorCode = info.GetString("ErrorCode");
      }
      public string ErrorCode { get; }
      public override void GetObjectData(SerializationInfo info, StreamingContext context)
      {
         info.AddValue("ErrorCode", this.ErrorCode);
         base.GetObjectData(info, context);
      }
   }
}
