/*
 * Names the business object types the app handles: Incident, Task, Approval and WorkOrder.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using iService.Connector.Model;
using iService.Models.LanneviaBusinessObjects;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Task = iService.Models.LanneviaBusinessObjects.Task;

namespace iService.Models
{
    /// <summary>
    /// Reference of implemented business objects
    /// </summary>
    public class BusinessObject
    {
        public static List<UserLanneviaObjects> List
        {
            // Each read builds a new list of new instances, so changes to one result never carry
            // over to the next.
            get { return new List<UserLanneviaObjects>() { new Incident(), new Task(), new Approval(), new WorkOrder()}; }
        }
    }
}
