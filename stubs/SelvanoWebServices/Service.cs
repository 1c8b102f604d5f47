// Part of the SELVANO Web Services stand-in (see Program.cs): the operations of the IService contract that the
// project calls, under the contract's own name, namespace and actions, and their handling over the store.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.ServiceModel;
using System.ServiceModel.Web;
using SELVANO.SELVANOSuite.WebServicesExtensions.SELVANOWebServices;

namespace SelvanoWebServices
{
    [ServiceContract(Name = "IService", Namespace = "http://www.selvano.example/ns/")]
    public interface IServer
    {
        [OperationContract, FaultContract(typeof(SelvanoException), Name = "SelvanoException")]
        string Authenticate(string logOnName, string password);
        [OperationContract, FaultContract(typeof(SelvanoException), Name = "SelvanoException")]
        ResultSet QueryObjects(string sessionId, string query, string criteria, string sortBy, string attributes, string options);
        [OperationContract, FaultContract(typeof(SelvanoException), Name = "SelvanoException")]
        string GetAttributeAsString(string sessionId, string objectId, string attribute, string options);
        [OperationContract, FaultContract(typeof(SelvanoException), Name = "SelvanoException")]
        string GetPortalUrl(string sessionId, string objectId, string viewName, string options);
        [OperationContract, FaultContract(typeof(SelvanoException), Name = "SelvanoException")]
        string CreateObject(string sessionId, string namespaceId, string objectTypeName, string name, string parentIds, string[][] attributes, string options);
        [OperationContract, FaultContract(typeof(SelvanoException), Name = "SelvanoException")]
        string CreateCopy(string sessionId, string objectIds, string parentIds, string[][] attributes, string options);
        [OperationContract, FaultContract(typeof(SelvanoException), Name = "SelvanoException")]
        void DeleteObject(string sessionId, string objectIds, string options);
        [OperationContract, FaultContract(typeof(SelvanoException), Name = "SelvanoException")]
        void SetAttribute(string sessionId, string objectIds, string attribute, string value, string options);
        [OperationContract, FaultContract(typeof(SelvanoException), Name = "SelvanoException")]
        void SetAttributes(string sessionId, string objectIds, string[][] attributes, string options);
        [OperationContract, FaultContract(typeof(SelvanoException), Name = "SelvanoException")]
        void SetSCMeasureValuesForModel(string sessionId, string model, string[][] values, string options);
        [OperationContract, FaultContract(typeof(SelvanoException), Name = "SelvanoException")]
        string PerformObjectOperation(string sessionId, string objectId, string operation, string options);
        [OperationContract, FaultContract(typeof(SelvanoException), Name = "SelvanoException")]
        void SetBinaryData(string sessionId, string objectIds, string attribute, BinaryData value, string options);
        [OperationContract, FaultContract(typeof(SelvanoException), Name = "SelvanoException")]
        BinaryData GetBinaryData(string sessionId, string objectId, string attribute, string options);
        [OperationContract, FaultContract(typeof(SelvanoException), Name = "SelvanoException")]
        BinaryData GetGraph(string sessionId, string objectId, string options);
        [OperationContract, FaultContract(typeof(SelvanoException), Name = "SelvanoException")]
        Stream GetGraphAsStream(string sessionId, string objectId, string options);
    }

    /// <summary>An error the server reports to the caller as a SelvanoException fault.</summary>
    public class SelvanoError : Exception
    {
        public SelvanoError(string message) : base(message) { }
    }

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    public class Service : IServer
    {
        private readonly Store store;

        public Service(Store store)
        {
            this.store = store;
        }

        // Runs one call under the store's lock. An error goes back as a SelvanoException fault over SOAP; over the
        // webhttp endpoint (where Mono has no WebFaultException) as HTTP 400 with the message as status text.
        private T run<T>(Func<T> call)
        {
            try
            {
                lock (store)
                {
                    return call();
                }
            }
            catch (SelvanoError e)
            {
                if (WebOperationContext.Current != null && OperationContext.Current.EndpointDispatcher.EndpointAddress.Uri.AbsolutePath.EndsWith("/webhttp"))
                {
                    WebOperationContext.Current.OutgoingResponse.StatusCode = HttpStatusCode.BadRequest;
                    WebOperationContext.Current.OutgoingResponse.StatusDescription = e.Message.Replace("\r", " ").Replace("\n", " ");
                    return default(T);
                }
                throw new FaultException<SelvanoException>(new SelvanoException { Message = e.Message }, e.Message);
            }
        }

        private void run(Action call)
        {
            run<object>(() => { call(); return null; });
        }

        public string Authenticate(string logOnName, string password)
        {
            return run(() => store.authenticate(logOnName, password));
        }

        public ResultSet QueryObjects(string sessionId, string query, string criteria, string sortBy, string attributes, string options)
        {
            return run(() => store.query(store.user(sessionId), query, criteria, sortBy, attributes, options));
        }

        public string GetAttributeAsString(string sessionId, string objectId, string attribute, string options)
        {
            return run(() =>
            {
                store.user(sessionId);
                return store.value(store.get(objectId), attribute) ?? "";
            });
        }

        public string GetPortalUrl(string sessionId, string objectId, string viewName, string options)
        {
            return run(() =>
            {
                store.user(sessionId);
                var o = store.get(objectId);
                return store.portal + "?objectid=" + Uri.EscapeDataString(o.Id) + (string.IsNullOrEmpty(viewName) ? "" : "&view=" + Uri.EscapeDataString(viewName)) + (string.IsNullOrEmpty(options) ? "" : "&" + options);
            });
        }

        public string CreateObject(string sessionId, string namespaceId, string objectTypeName, string name, string parentIds, string[][] attributes, string options)
        {
            return run(() =>
            {
                store.user(sessionId);
                var o = store.create(namespaceId, parentIds);
                o.Attributes["typename"] = objectTypeName;
                o.Attributes["name"] = name;
                store.set(o, attributes);
                return o.Id;
            });
        }

        public string CreateCopy(string sessionId, string objectIds, string parentIds, string[][] attributes, string options)
        {
            return run(() =>
            {
                store.user(sessionId);
                return string.Join(",", Store.ids(objectIds).Select(id =>
                {
                    var source = store.get(id);
                    var copy = store.create(id.Contains(".") ? id.Substring(0, id.LastIndexOf('.')) : id, parentIds);
                    foreach (var a in source.Attributes.Where(a => !a.Key.Equals("subobjects", StringComparison.OrdinalIgnoreCase)))
                    {
                        copy.Attributes[a.Key] = a.Value;
                    }
                    foreach (var b in source.Binary)
                    {
                        copy.Binary[b.Key] = b.Value;
                    }
                    store.set(copy, attributes);
                    return copy.Id;
                }).ToArray());
            });
        }

        public void DeleteObject(string sessionId, string objectIds, string options)
        {
            run(() =>
            {
                store.user(sessionId);
                foreach (var id in Store.ids(objectIds))
                {
                    store.objects.Remove(store.get(id).Id);
                }
            });
        }

        public void SetAttribute(string sessionId, string objectIds, string attribute, string value, string options)
        {
            SetAttributes(sessionId, objectIds, new[] { new[] { attribute, value } }, options);
        }

        public void SetAttributes(string sessionId, string objectIds, string[][] attributes, string options)
        {
            run(() =>
            {
                store.user(sessionId);
                foreach (var id in Store.ids(objectIds))
                {
                    store.set(store.get(id), attributes);
                }
            });
        }

        public void SetSCMeasureValuesForModel(string sessionId, string model, string[][] values, string options)
        {
            run(() =>
            {
                store.user(sessionId);
                store.get(model);
                foreach (var line in values)
                {
                    store.setMeasureValue(model, line);
                }
            });
        }

        public string PerformObjectOperation(string sessionId, string objectId, string operation, string options)
        {
            return run(() =>
            {
                store.user(sessionId);
                var o = store.get(objectId);
                // Operations are not carried out by the stand-in: each one is recorded on the object (attribute
                // "operations", one per line), where queries can read it.
                string done;
                o.Attributes.TryGetValue("operations", out done);
                o.Attributes["operations"] = (string.IsNullOrEmpty(done) ? "" : done + "\n") + operation + (string.IsNullOrEmpty(options) ? "" : "(" + options + ")");
                return o.Id;
            });
        }

        public void SetBinaryData(string sessionId, string objectIds, string attribute, BinaryData value, string options)
        {
            run(() =>
            {
                store.user(sessionId);
                foreach (var id in Store.ids(objectIds))
                {
                    store.get(id).Binary[attribute] = value;
                }
            });
        }

        public BinaryData GetBinaryData(string sessionId, string objectId, string attribute, string options)
        {
            return run(() =>
            {
                store.user(sessionId);
                BinaryData data;
                if (!store.get(objectId).Binary.TryGetValue(attribute, out data))
                {
                    throw new SelvanoError("Object \"" + objectId + "\" has no binary data in attribute \"" + attribute + "\".");
                }
                return data;
            });
        }

        public BinaryData GetGraph(string sessionId, string objectId, string options)
        {
            return run(() =>
            {
                store.user(sessionId);
                // options: comma-separated name=value pairs; type= names the image format (png when not given).
                string type = (Store.option(options, "type") ?? "png").ToLower();
                BinaryData graph;
                if (!store.get(objectId).Graphs.TryGetValue(type, out graph))
                {
                    throw new SelvanoError("Object \"" + objectId + "\" has no graph of type \"" + type + "\".");
                }
                return graph;
            });
        }

        public Stream GetGraphAsStream(string sessionId, string objectId, string options)
        {
            var graph = GetGraph(sessionId, objectId, options);
            return graph == null ? null : new MemoryStream(graph.Content);
        }
    }
}
