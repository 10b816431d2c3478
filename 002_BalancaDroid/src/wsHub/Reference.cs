// The proxy of the hub's ASMX web service (WS_DratevikHub), in the event-based form that a web
// reference gives: each call has its Async method, its Completed event and its EventArgs.
using System;
using System.ComponentModel;
using System.Threading;
using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;
using System.Xml;
using System.Xml.Serialization;

namespace Balanca.Droid.wsHub
{
    [WebServiceBinding(Name = "WS_DratevikHubSoap", Namespace = "http://tempuri.org/")]
    public partial class WS_DratevikHub : SoapHttpClientProtocol
    {
        /// <summary>
        /// Each callback is made on the first Async call of its method and reused afterwards.
        /// InvokeAsync captures the caller's SynchronizationContext and posts the callback to it
        /// when the request ends, so the Completed event runs in that context. A caller on a thread
        /// with no context gets the event on a thread-pool thread.
        /// </summary>
        private SendOrPostCallback RegistraDispositivoOperationCompleted;
        private SendOrPostCallback GetUsuariosOperationCompleted;
        private SendOrPostCallback ZipSyncOperationCompleted;
        private SendOrPostCallback SyncZipOperationCompleted;

        /// <summary>
        /// Each event is read only when its request completes, so a handler added after the Async
        /// call still receives it. Each Async call raises its event once, whether it failed or not.
        /// </summary>
        public event RegistraDispositivoCompletedEventHandler RegistraDispositivoCompleted;
        public event GetUsuariosCompletedEventHandler GetUsuariosCompleted;
        public event ZipSyncCompletedEventHandler ZipSyncCompleted;
        public event SyncZipCompletedEventHandler SyncZipCompleted;

        /// <summary>
        /// Document/literal, wrapped: the arguments travel as child elements of a
        /// RegistraDispositivo element in the namespace given, and the first string is sent as the
        /// SOAPAction header.
        /// </summary>
        [SoapDocumentMethod("http://tempuri.org/RegistraDispositivo", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public RegistroHUB RegistraDispositivo(string nomeDispositivo, int cdEmpresa)
        {
            // Blocks until the response arrives. A SOAP fault throws SoapException and a transport
            // failure throws WebException. results[0] holds the single return value.
            object[] results = this.Invoke("RegistraDispositivo", new object[] { nomeDispositivo, cdEmpresa });
            return (RegistroHUB)results[0];
        }

        public void RegistraDispositivoAsync(string nomeDispositivo, int cdEmpresa)
        {
            if (this.RegistraDispositivoOperationCompleted == null)
                this.RegistraDispositivoOperationCompleted = new SendOrPostCallback(this.OnRegistraDispositivoOperationCompleted);
            // The user state is null, so handlers of overlapping calls can tell the results apart
            // only by their content.
            this.InvokeAsync("RegistraDispositivo", new object[] { nomeDispositivo, cdEmpresa }, this.RegistraDispositivoOperationCompleted, null);
        }

        private void OnRegistraDispositivoOperationCompleted(object arg)
        {
            InvokeCompletedEventArgs invokeArgs = (InvokeCompletedEventArgs)arg;
            // Results, Error and Cancelled are copied into the typed args without touching
            // Results, so a failed call reaches the handler without throwing here.
            this.RegistraDispositivoCompleted?.Invoke(this, new RegistraDispositivoCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
        }

        [SoapDocumentMethod("http://tempuri.org/GetUsuarios", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public Usuario[] GetUsuarios(RegistroHUB dados)
        {
            // XmlSerializer writes the RegistroHUB as one child element of the request.
            object[] results = this.Invoke("GetUsuarios", new object[] { dados });
            return (Usuario[])results[0];
        }

        public void GetUsuariosAsync(RegistroHUB dados)
        {
            if (this.GetUsuariosOperationCompleted == null)
                this.GetUsuariosOperationCompleted = new SendOrPostCallback(this.OnGetUsuariosOperationCompleted);
            this.InvokeAsync("GetUsuarios", new object[] { dados }, this.GetUsuariosOperationCompleted, null);
        }

        private void OnGetUsuariosOperationCompleted(object arg)
        {
            InvokeCompletedEventArgs invokeArgs = (InvokeCompletedEventArgs)arg;
            this.GetUsuariosCompleted?.Invoke(this, new GetUsuariosCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
        }

        [SoapDocumentMethod("http://tempuri.org/ZipSync", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement(DataType = "base64Binary")]
        public byte[] ZipSync(XmlNode parametros)
        {
            // The XmlNode argument is written into the request as the XML it holds, not as escaped
            // text.
            object[] results = this.Invoke("ZipSync", new object[] { parametros });
            return (byte[])results[0];
        }

        public void ZipSyncAsync(XmlNode parametros)
        {
            if (this.ZipSyncOperationCompleted == null)
                this.ZipSyncOperationCompleted = new SendOrPostCallback(this.OnZipSyncOperationCompleted);
            this.InvokeAsync("ZipSync", new object[] { parametros }, this.ZipSyncOperationCompleted, null);
        }

        private void OnZipSyncOperationCompleted(object arg)
        {
            InvokeCompletedEventArgs invokeArgs = (InvokeCompletedEventArgs)arg;
            this.ZipSyncCompleted?.Invoke(this, new ZipSyncCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
        }

        [SoapDocumentMethod("http://tempuri.org/SyncZip", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public void SyncZip(XmlNode parametros, [XmlElement(DataType = "base64Binary")] byte[] arquivo)
        {
            // There is no return value; the call either completes or throws.
            this.Invoke("SyncZip", new object[] { parametros, arquivo });
        }

        public void SyncZipAsync(XmlNode parametros, byte[] arquivo)
        {
            if (this.SyncZipOperationCompleted == null)
                this.SyncZipOperationCompleted = new SendOrPostCallback(this.OnSyncZipOperationCompleted);
            this.InvokeAsync("SyncZip", new object[] { parametros, arquivo }, this.SyncZipOperationCompleted, null);
        }

        private void OnSyncZipOperationCompleted(object arg)
        {
            InvokeCompletedEventArgs invokeArgs = (InvokeCompletedEventArgs)arg;
            // No results are passed on, since SyncZip returns nothing; the handler learns the
            // outcome from Error alone.
            this.SyncZipCompleted?.Invoke(this, new SyncZipCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
        }
    }

    public delegate void RegistraDispositivoCompletedEventHandler(object sender, RegistraDispositivoCompletedEventArgs e);

    public partial class RegistraDispositivoCompletedEventArgs : AsyncCompletedEventArgs
    {
        private object[] results;

        /// <summary>
        /// Internal, so only the proxy's completion callbacks create these args.
        /// </summary>
        internal RegistraDispositivoCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState)
        {
            this.results = results;
        }

        public RegistroHUB Result
        {
            get
            {
                // Throws TargetInvocationException wrapping Error if the call failed, or
                // InvalidOperationException if it was cancelled. Handlers must test e.Error before
                // reading Result.
                this.RaiseExceptionIfNecessary();
                return (RegistroHUB)this.results[0];
            }
        }
    }

    public delegate void GetUsuariosCompletedEventHandler(object sender, GetUsuariosCompletedEventArgs e);

    public partial class GetUsuariosCompletedEventArgs : AsyncCompletedEventArgs
    {
        private object[] results;

        internal GetUsuariosCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState)
        {
            this.results = results;
        }

        public Usuario[] Result
        {
            get
            {
                // Same rule as RegistraDispositivoCompletedEventArgs.Result: reading it after a
                // failure throws.
                this.RaiseExceptionIfNecessary();
                return (Usuario[])this.results[0];
            }
        }
    }

    public delegate void ZipSyncCompletedEventHandler(object sender, ZipSyncCompletedEventArgs e);

    public partial class ZipSyncCompletedEventArgs : AsyncCompletedEventArgs
    {
        private object[] results;

        internal ZipSyncCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState)
        {
            this.results = results;
        }

        public byte[] Result
        {
            get
            {
                // Same rule again: test Error first, or this throws for a failed call.
                this.RaiseExceptionIfNecessary();
                return (byte[])this.results[0];
            }
        }
    }

    public delegate void SyncZipCompletedEventHandler(object sender, SyncZipCompletedEventArgs e);

    public partial class SyncZipCompletedEventArgs : AsyncCompletedEventArgs
    {
        /// <summary>
        /// There is no results field; the event carries only the error, the cancel flag and the
        /// user state.
        /// </summary>
        internal SyncZipCompletedEventArgs(Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState)
        {
        }
    }
}
