using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace iService.Helpers.ZOHO
{
   /// <summary>
   /// Represents the response from the getUsers API call.
   /// </summary>
   public sealed class ZohoUsersResponse : ZohoResponse
   {
      /// <summary>
      /// Constructs a new instance of the 
      /// <see cref="ZohoUsersResponse"/> class.
      /// </summary>
      /// <param name="module">The name of the module where the call was 
      /// made.</param>
      /// <param name="method">The name of the method that was called.</param>
      /// <param name="responseContent">The response contents returned by 
      /// Zoho.</param>
      internal ZohoUsersResponse(string module, string method, 
         string responseContent) : base(module, method, responseContent)
      {
      }
      /// <summary>
      /// Gets the list of Zoho users.
      /// </summary>
      public IEnumerable<ZohoUser> Users
      {
         get;
         private set;
      }
      /// <summary>
      /// Loads the response contents into the relevant properties.
      /// </summary>
      /// <param name="parent">The XML element that is the root level 
      /// element for the response.</param>
      internal override void LoadFromXml(XElement parent)
      {
         // Only a root element named "users" is accepted. Any other root fails with
         // FormatException before any user is read.
         if (parent.Name != "users")
         {
            throw new FormatException();
         }
         var users = new List<ZohoUser>();
         // Descendants also matches "user" elements nested at any depth, not just direct children
         // of the root.
         foreach (XElement node in parent.Descendants("user"))
         {
            string email = node.Value;
            // The id, email, role and profile attributes are optional and yield null when absent.
            string id = node.Attribute("id")?.Value;
            string name = node.Attribute("email")?.Value; 
            string role = node.Attribute("role")?.Value;
            string profile = node.Attribute("profile")?.Value;
            // The status and confirm attributes are required: a user element missing either one
            // throws here. Only the exact values "active" and "true" count as set.
            bool status = (node.Attribute("status").Value == "active");  
            bool confirm = (node.Attribute("confirm").Value == "true");  
            users.Add(new ZohoUser(email, name, id, role, profile, status, confirm));
         }
         // Users stays null until LoadFromXml has run. Afterwards it is a read-only wrapper, so
         // callers cannot add or remove users.
         Users = users.AsReadOnly();
      }
   }
}
