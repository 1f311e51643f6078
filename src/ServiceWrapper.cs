using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Description;

namespace KactusDiscovery
{
    /// <summary>
    /// Builds the session channel to the application server at net.tcp://host:port/.
    /// </summary>
    public class ServiceWrapper<T>
    {
        private readonly ChannelFactory<T> factory;

        public ServiceWrapper(string host, string port)
        {
            factory = new ChannelFactory<T>(new NetTcpBinding(), new EndpointAddress("net.tcp://" + host + ":" + port + "/"));
            ServiceKnownTypesBehavior.Aplicar(factory.Endpoint.Contract);
        }

        public T Channel
        {
            get { return factory.CreateChannel(); }
        }
    }

    /// <summary>
    /// Mono's WCF does not read the operations' ServiceKnownType attributes, so an object[] sent
    /// as object fails to serialize. This behavior hands those types to each operation's
    /// serializer; the client and the server of the contract both apply it.
    /// </summary>
    public class ServiceKnownTypesBehavior : DataContractSerializerOperationBehavior
    {
        private readonly List<Type> tipos;

        private ServiceKnownTypesBehavior(OperationDescription operacion) : base(operacion)
        {
            tipos = operacion.SyncMethod.GetCustomAttributes(typeof(ServiceKnownTypeAttribute), true)
                .Select(atributo => ((ServiceKnownTypeAttribute)atributo).Type).ToList();
        }

        public static void Aplicar(ContractDescription contrato)
        {
            foreach (OperationDescription operacion in contrato.Operations)
                operacion.Behaviors.Add(new ServiceKnownTypesBehavior(operacion));
        }

        public override XmlObjectSerializer CreateSerializer(Type type, string name, string ns, IList<Type> knownTypes)
        {
            return base.CreateSerializer(type, name, ns, tipos.Concat(knownTypes).ToList());
        }
    }
}
