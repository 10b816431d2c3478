/*
 * Moves zip files between folders on external storage and a web service, and keeps a user list in
 * an XML file in the app's personal folder. A download calls ZipSyncAsync and writes the returned
 * bytes to a fixed zip name in the imported folder. An upload walks the list that
 * countFilesToUpload fills, sending one file at a time, deleting it when the completion handler
 * reports success and then calling uploadDeleteZipFiles again for the next. The fields
 * caminhoDosArquivos, arquivosParaEnviar, arquivo and dados carry upload state between those
 * calls, so countFilesToUpload must run before an upload starts. Results and failures go out
 * through the public events, and cancelaOperacao sets a flag that the completion handlers check.
 */
using System;
using Android.OS;
using System.IO;
using Java.IO;
using Android.Media;
using Android.App;
using System.Xml;
using Balanca.Resx;

using System.Threading.Tasks;
using Balanca.crossPlatformClean.Util;
using System.Xml.Serialization;
using Balanca.Droid.wsHub;
using System.Collections.Generic;

[assembly: Xamarin.Forms.Dependency(typeof(Balanca.Droid.ControleArquivoAndroid))]
namespace Balanca.Droid
{
    public class ControleArquivoAndroid : iControleArquivo
    {
        private WS_DratevikHub wsHub;
        private string[] caminhoDosArquivos;
        private string pathAbsolute, pathDownload, pathUpload;
        private int arquivosParaEnviar;
        private bool processoCancelado;
        private string arquivo;
        private RegistroHUB dados;


        public event EventHandler onArquivoEnviado;
        public event EventHandler onErroOperacaoUpload;
        public event EventHandler onErroOperacaoDownload;
        public event EventHandler onOperacaoUploadTerminada;
        public event EventHandler onDownloadArquivoCompleted;


        /// <summary>
        /// Reuses one client so that each completion handler is subscribed only once; later calls
        /// only refresh the URL. It also clears the cancel flag, so each new download or upload
        /// starts uncancelled.
        /// </summary>
        private void initializeWS()
        {
            processoCancelado = false;
            if (wsHub != null)
            {
                wsHub.Url = Constantes.SERVER_URL_VALUE;
                return;
            }

            wsHub = new WS_DratevikHub()
            {
                Url = Constantes.SERVER_URL_VALUE,
                Timeout = Constantes.timeout,
            };


            wsHub.ZipSyncCompleted += zipSyncCompletado;
            wsHub.SyncZipCompleted += syncZipCompletado;
        }


        public ControleArquivoAndroid()
        {
            // The base folder is the app name under external storage, with the imported subfolder
            // used for downloads and the exported subfolder for uploads.
            pathAbsolute = System.IO.Path.Combine(Android.OS.Environment.ExternalStorageDirectory.AbsolutePath, AppResources.appName + "/");
            pathDownload = System.IO.Path.Combine(pathAbsolute, AppResources.imported);
            pathUpload = System.IO.Path.Combine(pathAbsolute, AppResources.exported);
            initDirectories();
        }


        /// <summary>
        /// Returns early when both folders exist. Otherwise it creates any missing folder, sets
        /// read, write and execute on both, and places a marker file in each.
        /// </summary>
        public void initDirectories()
        {
            bool invalidDownloadPath = !new Java.IO.File(pathDownload).Exists();
            bool invalidUploadPath = !new Java.IO.File(pathUpload).Exists();


            if (!invalidDownloadPath && !invalidUploadPath)
            {
                return;
            }

            string[] paths = { pathDownload, pathUpload };

            foreach (string path in paths)
            {
                Java.IO.File diretorio = new Java.IO.File(path + "/");
                if (!diretorio.Exists())
                {
                    diretorio.Mkdirs();
                }
                diretorio.SetExecutable(true);
                diretorio.SetReadable(true);
                diretorio.SetWritable(true);
            }

            criaArquivoParaInicializarDiretorio(pathUpload);
            criaArquivoParaInicializarDiretorio(pathDownload);
        }


        /// <summary>
        /// Creates a ".file" entry in the folder, marked for deletion when the VM exits, and asks
        /// the media scanner to index it.
        /// </summary>
        private void criaArquivoParaInicializarDiretorio(string path)
        {
            Java.IO.File file = new Java.IO.File(path + "/.file");
            file.DeleteOnExit();
            file.CreateNewFile();

            MediaScannerConnection.ScanFile(Android.App.Application.Context, new[] { file.AbsolutePath }, null, null);
        }


        /// <summary>
        /// Collects every .zip under the exported folder, subfolders included, and resets the
        /// pending count to that number; uploadDeleteZipFiles depends on both values.
        /// </summary>
        public int countFilesToUpload()
        {
            initDirectories();
            caminhoDosArquivos = System.IO.Directory.GetFiles(pathUpload, "*.zip", System.IO.SearchOption.AllDirectories);

            return arquivosParaEnviar = caminhoDosArquivos.Length;
        }


        public void downloadZipFile(RegistroHUB dados)
        {
            initializeWS();

            XmlNode parameters = Util.createXmlParametersDownloadSync(dados, "DsBuscaDadosVenda", "getDadosMestres");
            wsHub.ZipSyncAsync(parameters);
        }


        private void zipSyncCompletado(object sender, ZipSyncCompletedEventArgs args)
        {
            // If the process was cancelled after the request was sent, the returned zip is dropped
            // and no event is raised.
            if (processoCancelado)
            {
                return;
            }

            if (args.Error != null)
            {
                if (onErroOperacaoDownload != null)
                {
                    // Subscribers receive the exception as the sender argument, not this instance.
                    onErroOperacaoDownload(args.Error, null);
                }
                return;
            }

            byte[] result = args.Result;
            salvaArquivoZip(result);
        }


        /// <summary>
        /// This is async void, so zipSyncCompletado does not wait for it. A failed write is caught
        /// here and reported through onErroOperacaoDownload instead of the download-completed
        /// event.
        /// </summary>
        private async void salvaArquivoZip(byte[] arquivoZip)
        {
            initDirectories();
            // Every download overwrites the same file name in the imported folder.
            string dstPath = System.IO.Path.Combine(pathDownload, AppResources.filename + ".zip");
            try
            {
                await Task.Run(() => System.IO.File.WriteAllBytes(dstPath, arquivoZip));
                MediaScannerConnection.ScanFile(Android.App.Application.Context, new[] { dstPath }, null, null);

            }
            catch (Exception)
            {
                if (onErroOperacaoDownload != null)
                {
                    onErroOperacaoDownload(this, null);
                }
                return;
            }

            if (onDownloadArquivoCompleted != null)
            {
                // The cancel flag is passed as the sender, so subscribers can tell whether a
                // cancel happened during the save.
                onDownloadArquivoCompleted(processoCancelado, null);
            }
        }


        public void uploadDeleteZipFiles(RegistroHUB dados)
        {
            initializeWS();

            // The count is zero before countFilesToUpload has run and after the last file, so no
            // request is sent in either case.
            if (arquivosParaEnviar == 0)
            {
                return;
            }

            this.dados = dados;
            // The index counts from the front of the list. With 3 files, a count of 3 sends index
            // 0, a count of 2 sends index 1, and a count of 1 sends index 2.
            arquivo = caminhoDosArquivos[caminhoDosArquivos.Length - arquivosParaEnviar];

            XmlNode parameters = Util.createXmlParametersSync(dados, "DsEnviarVendas", "postSubirVendas");
            // The whole file is read into memory before the request is made.
            byte[] bytesArquivo = getBytesFromArquivo(arquivo);
            
            wsHub.SyncZipAsync(parameters, bytesArquivo);
        }


        /// <summary>
        /// On error the chain stops and the pending count stays unchanged. On success the sent file
        /// is deleted and the full original list is rescanned, so the media index reflects the
        /// removal. onArquivoEnviado then receives the path as the sender, and if the process was
        /// not cancelled the count drops and the next file is sent.
        /// </summary>
        private void syncZipCompletado(object sender, SyncZipCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                if (onErroOperacaoUpload != null)
                {
                    onErroOperacaoUpload(e.Error, null);
                }
                return;
            }

            System.IO.File.Delete(arquivo);
            MediaScannerConnection.ScanFile(Android.App.Application.Context, caminhoDosArquivos, null, null);

            if (onArquivoEnviado != null)
            {
                onArquivoEnviado(arquivo, null);
            }

            if (processoCancelado)
            {
                return;
            }

            notifyArquivoEnviado();
            // After the last file the count is zero, so this call returns without sending
            // anything.
            uploadDeleteZipFiles(dados);
        }


        /// <summary>
        /// Raises onOperacaoUploadTerminada only when the count reaches zero, passing the full path
        /// list as the sender. A cancelled run never calls this method, so the event does not fire
        /// for it.
        /// </summary>
        private void notifyArquivoEnviado()
        {
            arquivosParaEnviar--;
            if (arquivosParaEnviar > 0)
            {
                return;
            }
            if (onOperacaoUploadTerminada != null)
            {
                onOperacaoUploadTerminada(caminhoDosArquivos, null);
            }

        }


        /// <summary>
        /// Copies the file through a MemoryStream into a new array.
        /// </summary>
        private byte[] getBytesFromArquivo(string arquivo)
        {
            using (FileStream fileStream = new FileStream(arquivo, FileMode.Open, FileAccess.Read))
            {
                MemoryStream memoryStream = new MemoryStream();
                fileStream.CopyTo(memoryStream);
                return memoryStream.ToArray();
            }
        }


        /// <summary>
        /// Copies in 256-byte chunks until Read returns 0, then closes both streams, so the caller
        /// cannot use them afterwards.
        /// </summary>
        protected void ReadWriteStream(Stream readStream, Stream writeStream)
        {
            int Length = 256;
            Byte[] buffer = new Byte[Length];
            int bytesRead = readStream.Read(buffer, 0, Length);

            while (bytesRead > 0)
            {
                writeStream.Write(buffer, 0, bytesRead);
                bytesRead = readStream.Read(buffer, 0, Length);
            }

            fecharStreams(readStream, writeStream);
        }


        protected void fecharStreams(Stream read, Stream write)
        {
            read.Close();
            write.Close();
        }


        /// <summary>
        /// Only sets the flag. A request already in flight still completes, and the completion
        /// handlers decide what to ignore.
        /// </summary>
        public void cancelaOperacao(object sender, EventArgs args)
        {
            processoCancelado = true;
        }


        /// <summary>
        /// Serializes the list to XML in memory, reloads it as an XmlDocument and saves it under
        /// FILE_USERS in the personal folder, replacing any earlier file.
        /// </summary>
        public void salvaUsuariosEmArquivo(List<Usuario> usuarios)
        {
            string pasta = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
            XmlDocument xmlDoc = new XmlDocument();
            XmlSerializer xmlSerializer = new XmlSerializer(typeof(List<Usuario>));
            using (MemoryStream xmlStream = new MemoryStream())
            {
                xmlSerializer.Serialize(xmlStream, usuarios);
                xmlStream.Position = 0;
                xmlDoc.Load(xmlStream);
                xmlDoc.Save(System.IO.Path.Combine(pasta, Constantes.FILE_USERS));
                xmlStream.Close();
            }
        }


        /// <summary>
        /// Reads the file written by salvaUsuariosEmArquivo back into a list. Setting XmlResolver
        /// to null on both readers stops external entities from being resolved, and Load throws if
        /// the file does not exist.
        /// </summary>
        public List<Usuario> obtemUsuariosDeArquivo()
        {
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.XmlResolver = null;
            xmlDoc.Load(System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), Constantes.FILE_USERS));
            List<Usuario> lUsuarios;

            using (System.IO.StringReader textReader = new System.IO.StringReader(xmlDoc.InnerXml))
            {
                XmlSerializer xmlSerializer = new XmlSerializer(typeof(List<Usuario>));
                using (XmlReader xmlReader = new XmlTextReader(textReader) { XmlResolver = null })
                {
                    lUsuarios = (List<Usuario>)xmlSerializer.Deserialize(xmlReader);
                    xmlReader.Close();
                }
                textReader.Close();
            }
            return lUsuarios;
        }
    }
}
