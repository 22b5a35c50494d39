/*
 * Builds a WCF client proxy for contract T over net.tcp. Before the proxy is created, it replaces
 * each operation's data contract serializer behavior with one that hands the operation's declared
 * known types to the serializer. Aplicar works on any ContractDescription, so a service host can
 * apply it to its own endpoint as well.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Description;

namespace KactusDiscovery
{
    // Canal WCF hacia el servidor de aplicaciones: net.tcp://{host}:{puerto}/{contrato}
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string host, string port)
        {
            ChannelFactory<T> factory = new ChannelFactory<T>(new NetTcpBinding(), new EndpointAddress("net.tcp://" + host + ":" + port + "/" + typeof(T).Name));
            KnownTypesOperationBehavior.Aplicar(factory.Endpoint.Contract);
            Channel = factory.CreateChannel();
        }
    }

    // Mono 6.8 crea el serializador de cada operación sin sus tipos conocidos ([ServiceKnownType]);
    // este comportamiento se los pasa. En .NET Framework no cambia nada.
    public class KnownTypesOperationBehavior : DataContractSerializerOperationBehavior
    {
        private readonly OperationDescription operacion;

        public KnownTypesOperationBehavior(OperationDescription operation) : base(operation)
        {
            operacion = operation;
        }

        public override XmlObjectSerializer CreateSerializer(Type type, string name, string ns, IList<Type> knownTypes)
        {
            // The knownTypes argument is ignored in favour of the list held by the operation
            // description.
            return base.CreateSerializer(type, name, ns, operacion.KnownTypes);
        }

        public static void Aplicar(ContractDescription contract)
        {
            foreach (OperationDescription operation in contract.Operations)
            {
                operation.Behaviors.Remove<DataContractSerializerOperationBehavior>();
                operation.Behaviors.Add(new KnownTypesOperationBehavior(operation));
            }
        }
    }
}
