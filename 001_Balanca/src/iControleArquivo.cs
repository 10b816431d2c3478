/*
 * Declares file handling: directory setup, zip upload with deletion, zip download, and saving or
 * loading users in a file, with outcomes reported through events.
 */
using Balanca.Model;
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace Balanca
{
    public interface iControleArquivo
    {
        void initDirectories();
        void uploadDeleteZipFiles(RegistroHUB dados);
        int countFilesToUpload();
        event EventHandler onArquivoEnviado;
        event EventHandler onErroOperacaoUpload;
        event EventHandler onErroOperacaoDownload;
        event EventHandler onOperacaoUploadTerminada;
        event EventHandler onDownloadArquivoCompleted;
        void downloadZipFile(RegistroHUB dados);
        /// <summary>
        /// Matches the EventHandler signature, so it can be passed directly as a callback such as
        /// iDialog's onCancel.
        /// </summary>
        void cancelaOperacao(object sender, EventArgs args);
        void salvaUsuariosEmArquivo(List<Usuario> usuarios);
        List<Usuario> obtemUsuariosDeArquivo();
    }
}
