/*
 * Loads customers from an embedded JSON array directly into Customer objects and stores each one
 * in the local SQLite database. SetUpCustomersAndWorkGroups sets the popup's stage message and
 * calls GetAllCustomers. That method makes sure the Customer table exists, parses the whole
 * resource, then inserts or updates every non-null entry. For each entry it advances the shared
 * ImportDatabase.ProgressValue by DbBasicsNumber divided by the entry count. Any failure is shown
 * in a message box and returns false.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using iService.Helpers;
using iService.Helpers.Sqlite;
using iService.Models.BusinessObjects.Major;
using iService.Models.ViewModels;
using iService.Resources;
using Newtonsoft.Json;
using SQLite;

namespace iService.Helpers.Database
{
   public class ImportCustomers
   {
       /// <summary>
       /// Iteration runs, to be used for percentage calculations. The total import depends on this.
       /// </summary>
       private const double Iterations=1;
     
       public bool SetUpCustomersAndWorkGroups()
       {
           ActivityPopupViewModel.Instance.Message = $"{AppResources.Importing_Customers}...";
           return GetAllCustomers();
       }

     
       /// <summary>
       /// Imports all customers from the embedded resource
       /// </summary>
       private bool GetAllCustomers()
       {
           try
           {
               // This must match the embedded JSON's dotted resource name exactly; otherwise
               // GetManifestResourceStream returns null and the import stops with a message.
               var fileName = _assembly.GetName().Name + ".Resources.Json.Customers.json";
               var importCount = 0;
               using (var stream = _assembly.GetManifestResourceStream(fileName))
               {
                   if (stream == null)
                   {
                       Display.DisplayMessage("Setup Error", "Cannot read Customers.\nIf this keep reoccurring please contact your Lannevia Support", "OK");
                       return false;
                   }
                   using (var reader = new StreamReader(stream))
                   {
                       var result = reader.ReadToEnd();
                       // The table is created before parsing, so an empty array still leaves the
                       // table in place and the method returns true without adding rows.
                       SqlDbBase.Instance.DatabaseConnection.CreateTable<Customer>(CreateFlags.None);
                       try
                       {
                           // No conversion step runs here: each array element is deserialized
                           // straight into a Customer row.
                           var customers = JsonConvert.DeserializeObject<List<Customer>>(result);
                           if (customers == null)
                           {
                               Display.DisplayMessage("Setup Error", "Cannot read Customers.\nIf this keep reoccurring please contact your Lannevia Support",
                                   "OK");
                               return false;
                           }

                           foreach (var customer in customers)
                           {
                               // importCount is pre-incremented, so the text reads 1 of N for the
                               // first entry and N of N for the last.
                               ActivityPopupViewModel.Instance.Progress =
                                     $"{AppResources.Importing} {++importCount} of {customers.Count} {AppResources.Customers}...";

                               //Count percentage with iterations.
                               ImportDatabase.ProgressValue += ImportDatabase.DbBasicsNumber / Iterations / customers.Count;
                               // Per entry, ProgressValue grows by DbBasicsNumber / Count. With a
                               // value of 6 and 3 customers it grows by 2 each time, so the stage
                               // adds 6 in total.
                               ActivityPopupViewModel.Instance.SpinnerCounter = $"{ImportDatabase.ProgressValue:0.00}%";

                               // A JSON null element deserializes to a null entry. It is not
                               // stored, but it has already been counted in the progress above.
                               if (customer != null)
                               { 
                                   //Update fields in database
                                    SqlDbBase.Instance.InsertOrUpdate(customer);
                               }
                           }
                           reader.Dispose();
                           ActivityPopupViewModel.Instance.Progress = string.Empty;
                           return true;
                       }
                       catch (Exception e)
                       {
                           // Parsing and storing errors land here. The outer handler covers
                           // reading the resource and creating the table.
                           Display.DisplayMessage("Setup Error",
                               "There was a problem with Setting up the Customers.\nIf this keep reoccurring please contact your Lannevia Support\nError:\n" + e.Message,
                               "OK");
                           return false;
                       }
                   }
               }
           }
           catch (Exception e)
           {
               Display.DisplayMessage("Setup Error",
                   "There was a problem with Setting up the Customers.\nIf this keep reoccurring please contact your Lannevia Support\nError:\n" + e.Message,
                   "OK");
               return false;
           }
       }

       private readonly Assembly _assembly = Assembly.GetExecutingAssembly();
   }
}
