#region Namespaces

using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.ServiceModel.Description;

#endregion

namespace KactusDiscovery
{
    /// <summary>
    /// Mono's message formatter leaves out the known types of a synchronous operation, so an array
    /// sent in an object parameter could not be serialized; this serializer behavior adds the
    /// operation's known types (its ServiceKnownType attributes) back.
    /// </summary>
    public class KnownTypesBehavior : DataContractSerializerOperationBehavior
    {
        #region Members

        private readonly OperationDescription operation;

        #endregion

        #region Constructors

        private KnownTypesBehavior(OperationDescription operation)
            : base(operation)
        {
            this.operation = operation;
        }

        #endregion

        #region Methods

        // replaces the serializer behavior of every operation of the contract
        public static void Apply(ContractDescription contract)
        {
            foreach (var operation in contract.Operations)
            {
                operation.Behaviors.Remove<DataContractSerializerOperationBehavior>();
                operation.Behaviors.Add(new KnownTypesBehavior(operation));
            }
        }

        public override XmlObjectSerializer CreateSerializer(Type type, string name, string ns, IList<Type> knownTypes)
        {
            return base.CreateSerializer(type, name, ns, knownTypes.Union(operation.KnownTypes).ToList());
        }

        #endregion
    }
}
