/*
 * Builds the main page with a download button and an upload button, and drives a file controller
 * obtained through the dependency service. Button clicks start controller operations and open a
 * progress dialog. The controller reports results back through events, and their handlers switch
 * to the main thread to hide the dialog, show alerts and refresh labels. A background loop
 * recounts pending files every five seconds and enables the upload button to match, sharing the
 * pending-count field with the upload click. Stored preferences supply the server address, user
 * name and last download time, and a successful download writes that time back.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using Balanca.DependencyServices;
using Balanca.Resx;

using Xamarin.Forms;

namespace Balanca
{
    public class MainBalanca : ContentPage
    {
        private Label userNameLabel, labelNetworkStatus, lastDownloaded;
        private Button btnUpload;
        private Label nArquivosPraEnviar;
        /// <summary>
        /// Pending file count, written both by the five-second polling loop and by the upload
        /// click, so its value can change while an upload runs.
        /// </summary>
        private int qArquivosTotais = 0;

        /// <summary>
        /// One-based position of the file being sent: it starts at 1 so the first dialog text reads
        /// "1/N", and each sent-file event advances it.
        /// </summary>
        private int qArquivosEnviados = 1;
        private ILoginManager app;
        private EventHandler cancelaDownload;
        private iControleArquivo fileController;
        private iDialog dialogRef;
        private iPreferenciasLocais gerenciadorPreferencias;
        /// <summary>
        /// Snapshot of the pending count taken when an upload starts; the progress text divides by
        /// this instead of qArquivosTotais, which the polling loop keeps overwriting.
        /// </summary>
        private int qArquivosTotaisOperacao = 0;

        /// <summary>
        /// Chains to the parameterless constructor first, so Title is set before the rest of the
        /// page is built.
        /// </summary>
        public MainBalanca(ILoginManager app) : this()
        {
            this.app = app;

            Icon = "ic_databridge_icon";

            // resolve os serviços
            fileController = DependencyService.Get<iControleArquivo>(DependencyFetchTarget.NewInstance);
            dialogRef = DependencyService.Get<iDialog>();
            gerenciadorPreferencias = DependencyService.Get<iPreferenciasLocais>();
            // This web-service object is used here only to read the version text for the footer
            // label.
            iWS wsReference = DependencyService.Get<iWS>(DependencyFetchTarget.NewInstance);

            var btnDownload = new ButtonRelatorioOperation(TipoBotao.Download) {
                Text = AppResources.getData,
                Image = "ic_box_download",
                TextColor = Constantes.AZUL
            };

            btnUpload = new ButtonRelatorioOperation(TipoBotao.Upload) {
                Text = AppResources.upload,
                Image = "ic_box_upload_green",
                TextColor = Constantes.VERDE
            };


            // Text comes from the polling loop and is set to zero when an upload finishes.
            nArquivosPraEnviar = new Label() { HorizontalOptions = LayoutOptions.CenterAndExpand };

            // Filled asynchronously from preferences, then refreshed after each successful
            // download.
            lastDownloaded = new Label() { HorizontalOptions = LayoutOptions.CenterAndExpand };
            labelNetworkStatus = new Label() {
                VerticalOptions = LayoutOptions.EndAndExpand, HorizontalOptions = LayoutOptions.EndAndExpand,
                TextColor = Color.Gray
            };
            Label versao = new Label() {
                VerticalOptions = LayoutOptions.EndAndExpand, HorizontalOptions = LayoutOptions.StartAndExpand,
                TextColor = Color.Gray,
                Text = AppResources.version + " " + wsReference.getApkVersion(true)
            };

            userNameLabel = new Label() { HorizontalOptions = LayoutOptions.CenterAndExpand, TextColor = Color.Gray };

            // The item's own action is an empty lambda; the exit logic is attached through Clicked
            // on the next line.
            ToolbarItems.Add(new ToolbarItem(AppResources.sair, "", () => {}, ToolbarItemOrder.Secondary) 
                        { Priority = 0 });

            // Index 0 is this item only because it is the first one added; adding another toolbar
            // item before it would move the exit handler.
            ToolbarItems[0].Clicked += confirmaSaida;

            // servico de verificação se existem arquivos a serem enviadas
            iniciaServicoVerificacaoArquivo(fileController);

            // verifica o valor da config do link do server, se não existe, vai para a área de configuração
            // nao usar await aqui no construtor (fica congelada )
            verificaPreferencias();

            // descobre ultima data da execucao
            Task.Run(() => {
                // Preferences are read off the main thread, and the labels are then set through
                // the main thread, where Xamarin.Forms views must be changed.
                var ultimoDownload = gerenciadorPreferencias.obtemPreferencia(Constantes.DATA_LAST_DOWNLOAD, "");
                var dcrUsuario = gerenciadorPreferencias.obtemPreferencia(Constantes.DSC_USUARIO, "");

                Device.BeginInvokeOnMainThread(() => {
                    // The stored value is already formatted text (see the save after a download);
                    // an empty value means no download has happened yet.
                    lastDownloaded.Text = string.IsNullOrEmpty(ultimoDownload) ? AppResources.notDownloadedYet : AppResources.lastDownloaded + " " + $"{ultimoDownload:g}";
                    // The greeting stays blank when no user description is stored.
                    userNameLabel.Text = !string.IsNullOrEmpty(dcrUsuario) ? AppResources.hello + " " + dcrUsuario : "";

                });
            });


            // eventos
            fileController.onArquivoEnviado += (sender, e) => {
                // Example with 3 files: the dialog opens at 1/3, the first event shows 2/3, the
                // second 3/3, and the third gives 4, which is above the total, so the text is left
                // alone and the completion event closes the dialog.
                qArquivosEnviados += 1;
                Device.BeginInvokeOnMainThread(() => {
                    if(qArquivosEnviados <= qArquivosTotaisOperacao)
                        dialogRef.changeMessage(AppResources.sendingFiles + qArquivosEnviados + "/" + qArquivosTotaisOperacao);
                });
            };
            // The exception arrives as sender: a WebException selects the network message, and
            // anything else selects the generic send error.
            fileController.onErroOperacaoUpload += (sender, e) => {
                Device.BeginInvokeOnMainThread(() => {
                    dialogRef.hideMessage();
                    if(sender is WebException)
                        DisplayAlert(AppResources.error, AppResources.web_Error, AppResources.ok);
                    else
                        DisplayAlert(AppResources.error, AppResources.errorSendingFile, AppResources.ok);
                });

            };
            // Disables the button and shows zero right away; the next polling pass replaces this
            // with the real count.
            fileController.onOperacaoUploadTerminada += (sender, e) => {
                Device.BeginInvokeOnMainThread(() => {
                    dialogRef.hideMessage();
                    btnUpload.IsEnabled = false;
                    changeUploadImageBtn(btnUpload.IsEnabled);
                    nArquivosPraEnviar.Text = "0 " + AppResources.reportsToSend;
                    DisplayAlert(AppResources.upload, AppResources.uploadComplete, AppResources.ok);
                });

            };
            // Same sender check as for uploads: a WebException gives the network message, and
            // anything else gives the download error.
            fileController.onErroOperacaoDownload += (sender, e) => {

                Device.BeginInvokeOnMainThread(() => {
                    dialogRef.hideMessage();
                    if(sender is WebException)
                        DisplayAlert(AppResources.error, AppResources.web_Error, AppResources.ok);
                    else
                        DisplayAlert(AppResources.error, AppResources.errorDownloading, AppResources.ok);
                });
            };

            // The dialog is hidden in both branches; sender is cast to bool, and when it is true
            // the handler stops there, with no alert, no label change and no saved time.
            fileController.onDownloadArquivoCompleted += (sender, args) => {
                Device.BeginInvokeOnMainThread(() => {
                    dialogRef.hideMessage();
                    
                });
                if((bool)sender)
                    return;
                Device.BeginInvokeOnMainThread(() => {
                    DisplayAlert(AppResources.appName, AppResources.fileDownloaded, AppResources.ok);
                    lastDownloaded.Text = AppResources.lastDownloaded + " " + $"{DateTime.Now:g}";
                });
                // Saved in the current culture's general "g" date-time form and read back as plain
                // text when the page is next built.
                gerenciadorPreferencias.salvaPreferencia(Constantes.DATA_LAST_DOWNLOAD, $"{DateTime.Now:g}");
            };
            // Held as an EventHandler so the dialog can call it as its cancel action.
            cancelaDownload = fileController.cancelaOperacao;


            btnDownload.Clicked += (sender, args) =>
            {
                // The dialog opens before the download starts, so its cancel action is available
                // for the whole operation.
                dialogRef.showMessage(AppResources.downloading, AppResources.downloadingLastReport, cancelaDownload);

                fileController.downloadZipFile(RegistroHUB.createFromPreferenciasLocais());
            };

            btnUpload.Clicked += async (sender, e) => {
                // Recounted on click instead of relying on the polling value, which can be up to
                // five seconds old.
                qArquivosTotais = fileController.countFilesToUpload();
                // With nothing pending, only an alert is shown and no dialog opens.
                if(qArquivosTotais == 0) {
                    Device.BeginInvokeOnMainThread(() => { DisplayAlert(AppResources.upload, AppResources.noFilesToUpload, AppResources.ok); });
                    return;
                }

                // Both counters are reset before the dialog opens, so counts from an earlier
                // upload don't carry over.
                qArquivosEnviados = 1;
                qArquivosTotaisOperacao = qArquivosTotais;
                Device.BeginInvokeOnMainThread(() => dialogRef.showMessage(AppResources.uploading, AppResources.sendingFiles + qArquivosEnviados+ "/" +qArquivosTotaisOperacao, fileController.cancelaOperacao));
                // The upload runs on a worker thread; completion and errors come back through the
                // controller events, which close the dialog.
                await Task.Run(() => {
                    RegistroHUB regHub = RegistroHUB.createFromPreferenciasLocais();

                    fileController.uploadDeleteZipFiles(regHub);

                });
            };
                

            // Status changes from the connection task arrive through the changeLabelNetworkStatus
            // callback.
            Task.Run(App.getTaskConnection(changeLabelNetworkStatus));


            // The empty frames with FillAndExpand act as spacers that spread the three sections
            // over the page height.
            Content = new StackLayout {
                Spacing = 8,
                Padding = 25,
                Children = {
                    userNameLabel,

                    new Frame { VerticalOptions = LayoutOptions.FillAndExpand },
                    new StackLayout { Children = {
                        new Frame {Padding = 2, Content = btnDownload},
                        lastDownloaded
                        }
                    },

                    new Frame {VerticalOptions = LayoutOptions.FillAndExpand},

                    new StackLayout { Children = {
                        new Frame {Padding = 2, Content = btnUpload},
                        nArquivosPraEnviar
                    }},

                    new Frame {VerticalOptions = LayoutOptions.FillAndExpand},

                    new StackLayout { Orientation = StackOrientation.Horizontal, Children = {
                        versao, labelNetworkStatus
                    }}
                }
            };
        }

        /// <summary>
        /// Only a yes answer exits: it clears KEEP_SESSION, then hands navigation to the login
        /// manager passed to the constructor.
        /// </summary>
        public async void confirmaSaida(Object sender, EventArgs e)
        {
            var answer = await DisplayAlert(AppResources.sair, AppResources.checkExit, AppResources.yes, AppResources.no);
            if(answer)
            {
                DependencyService.Get<iPreferenciasLocais>().salvaPreferencia(Constantes.KEEP_SESSION, "");
                app.gotoLogin();
            }
        }

        
        /// <summary>
        /// Sets only the page title; the other constructor runs this first.
        /// </summary>
        public MainBalanca()
        {
            Title = AppResources.pos;
        }


 
        /// <summary>
        /// Called without await from the constructor so construction isn't blocked. It reads
        /// SERVER_URL on a worker thread into the static SERVER_URL_VALUE, and when that is empty
        /// it alerts and then opens the settings page once the alert is dismissed.
        /// </summary>
        private async void verificaPreferencias()
        {
            var preferencias = DependencyService.Get<iPreferenciasLocais>();
            await Task.Run(() => { Constantes.SERVER_URL_VALUE = preferencias.obtemPreferencia(Constantes.SERVER_URL, ""); });

            if(String.IsNullOrEmpty(Constantes.SERVER_URL_VALUE))
            {
                Device.BeginInvokeOnMainThread(async () => {
                    await DisplayAlert(AppResources.config_Error, AppResources.configNotFound, AppResources.ok);
                    await Navigation.PushAsync(new Configuracoes());
                });
            }
        }

        private void iniciaServicoVerificacaoArquivo(iControleArquivo fileController)
        {
            // The loop has no exit condition. Each pass counts pending files, updates the button
            // state, its icon and the count label on the main thread, then waits five seconds.
            Task.Run(async () => {
                while(true)
                {
                    qArquivosTotais = fileController.countFilesToUpload();
                    Device.BeginInvokeOnMainThread(() => {
                        // The button is enabled only when at least one file is pending.
                        btnUpload.IsEnabled = qArquivosTotais > 0;
                        changeUploadImageBtn(btnUpload.IsEnabled);
                        nArquivosPraEnviar.Text = qArquivosTotais + " " + AppResources.reportsToSend;
                    });
                    // limbo temporal, aguarda x milisegundos
                    await Task.Delay(5000);
                }
            });
        }

        private void changeUploadImageBtn (bool isEnable) {
            // A green icon when enabled and a gray one when disabled, so the icon always follows
            // IsEnabled.
            btnUpload.Image = isEnable ? "ic_box_upload_green" : "ic_box_upload_gray";
        }

        private void changeLabelNetworkStatus (bool isConnected) {
            // Empty when connected, so the label shows nothing; otherwise it shows the offline
            // text in uppercase.
            labelNetworkStatus.Text = isConnected ? "" : AppResources.offline.ToUpper();
        }
    }
}
