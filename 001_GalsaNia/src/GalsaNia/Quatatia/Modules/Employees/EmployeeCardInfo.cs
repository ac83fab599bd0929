/*
 * Special card that refers to an employee by EmployeeId. Using it publishes a Navigate message
 * that shows the EmployeeWindow in RessourcesUsable mode. This class writes EmployeeId through
 * ISerializable under the key EmployeeId and through JSON as employee_id.
 */
using System;
using GalsaNia.Core.Service;
using GalsaNia.Core.Messages;
using UnityEngine;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.Employees.Scripts;
using System.Security.Permissions;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GalsaNia.Quatatia.Modules.Employees
{
    [Serializable]
    [JsonObject]
    public class EmployeeCardInfo : SpecialCard, ISerializable, ICardInfo
    {
        private IMessageBus _messageBus;
        public EmployeeCardInfo()
        {
            // Both constructors take the bus from the ServiceLocator, so IMessageBus must be
            // registered before a card is created or deserialized.
            _messageBus = ServiceLocator.Instance.GetService<IMessageBus>();
        }


        [SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
        public EmployeeCardInfo(SerializationInfo info, StreamingContext ctxt)
        {
            // The key must match the one written in GetObjectData.
            EmployeeId = (int)info.GetValue("EmployeeId", typeof(int));
            _messageBus = ServiceLocator.Instance.GetService<IMessageBus>();
        }

        [JsonProperty( PropertyName = "employee_id" )]
        public int EmployeeId { get; set; }

        #region ISerializable Members

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("EmployeeId", EmployeeId);
        }

        #endregion

        public override void UseSpecialCard()
        {
            _messageBus.Publish(new Navigate(this, typeof(EmployeeWindow), NavigateAction.Show, WindowMode.RessourcesUsable, null, true));
        }

        public static EmployeeCardInfo FromJToken(JToken token)
        {
            return new EmployeeCardInfo()
            {
                EmployeeId = token.Value<int>("employee_id")
            };
        }
    }
}
