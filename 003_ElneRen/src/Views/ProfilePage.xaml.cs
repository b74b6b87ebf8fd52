/*
 * Builds and runs the page that shows a user profile and that user's activity feed. All profile
 * pages share the single App.ProfileModel, which calls back into whichever page last registered
 * itself as model.ProfilePage and model.View. CreaProfileList turns a list of UserEvent items into
 * a scrollable stack of rows, each with avatar, description, date, optional message and attachment
 * images. It can add a "load more" button and an ad banner at the end. The row's click handlers
 * open another user's profile, show the per-event options panel, or open the settings page.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Collections.Generic;

using ElneRen.Common;
using ElneRen.Entities;

using ElneRen.ViewModel;
using ElneRen.UserControl;
using ElneRen.Resx;
using ElneRen.Services;
using System.Net.Http;

namespace ElneRen.Views
{
  [XamlCompilation(XamlCompilationOptions.Compile)]
  public partial class ProfilePage : PageBase
  {
    /// <summary>
    /// Shared App.ProfileModel instance. Other ProfilePage instances also bind to it, so it points
    /// at whichever page registered last.
    /// </summary>
    private ProfileModel model;

    /// <summary>
    /// List from the most recent CreaProfileList call. The parameterless overload rebuilds from it,
    /// so it must have been set first.
    /// </summary>
    private List<UserEvent> _eventiUserList;
    private StackLayout slAllEvents;
    private ScrollView scr;
    private UserEvent userEvent;
    private ProfilePage _profiloPage;
    private ImpostazioniPage _impostazioniPage;
    /// <summary>
    /// Profile this page was showing before MainLabel_Click pushed another ProfilePage. Appearing
    /// uses it to restore the shared model when the user comes back.
    /// </summary>
    private ProfiloEnt _profiloMostrato;
    public ProfilePage()
    {
      // View models are put into the application resources before InitializeComponent so the
      // page's XAML can resolve them by key. The ContainsKey checks stop every later ProfilePage
      // from adding the same key twice.
      if ( !Application.Current.Resources.ContainsKey("ProfileViewModel") )
      {
        Application.Current.Resources.Add("ProfileViewModel", App.ProfileModel);
      }

      if ( !Application.Current.Resources.ContainsKey("ImpostazioniViewModel") )
      {
        Application.Current.Resources.Add("ImpostazioniViewModel", App.ImpostazioniModel);
      }

      InitializeComponent();

      model = App.ProfileModel;

      this.BindingContext = model;
      // Each construction makes the shared model call back into this page. This is what
      // MainLabel_Click relies on when it pushes a new ProfilePage.
      this.Appearing += ProfilePage_Appearing;
      model.ProfilePage = this;
      model.View = this;
    }
    private void ProfilePage_Appearing( object sender, EventArgs e )
    {
      // When returning from a nested profile, the model still points at the nested page and holds
      // that user's data. This block re-registers this page and reloads the saved profile by
      // InstallationId before the title is chosen below.
      if ( model.ProfilePage != this && _profiloMostrato != null )
      {
        model.ProfilePage = this;
        model.View = this;
        model.Inizializza(_profiloMostrato.InstallationId);
        model.VisualizzaProfiloCommand.Execute(_profiloMostrato);
      }
      // Own profile: show the generic title and allow avatar editing. Any other profile: title is
      // that user's name, with editing hidden.
      if ( Impostazioni.InstallationId == model.ProfiloEnt.InstallationId )
      {
        Title = AppResources.profilouser;
        model.EditUserImageIsVisible = true;
      }
      else
      {
        Title = model.ProfiloEnt.UserName;
        model.EditUserImageIsVisible = false;
      }
      Global.ControllaNavigationBack(this);
      Global.PaginaAttuale = Global.PagineAppEnum.ProfiloUser;
      App.MainModel.AggiornaFunzioneAttuale();
    }
    public void CreaProfileList()
    {
      CreaProfileList(_eventiUserList);
    }
    /// <summary>
    /// Rebuilds the whole feed on every call and replaces the scroll view's content rather than
    /// appending to it. Each event becomes an outer grid, which holds a stack made of a
    /// three-column row grid, an optional message label, an optional attachment wrap layout and a
    /// separator.
    /// </summary>
    public void CreaProfileList(List<UserEvent> eventiUserList)
    {
      scr = new ScrollView();
      slAllEvents = new StackLayout();
      StackLayout sl = new StackLayout();
      slAllEvents.Style = (Style)Resources["slAllStyle"];
      _eventiUserList = eventiUserList;
      foreach ( UserEvent eventoUser in _eventiUserList )
      {
        // Defaults to the profile owner's name. The reply cases below replace it with the event's
        // own UserName.
        string user = model.ProfiloEnt.UserName;
        string comando = "";
        string messaggio = "";
        string dataeora = "";
        string informazioni = "";
        bool showAllegati = false;
        CustomLabel labelVisibility;
        Label lblData;
        CustomImage imgAvatar = null;

        sl = new StackLayout();
        sl.Style = (Style)Resources["slElementStyle"];

        StackLayout sl2 = new StackLayout();
        sl2 = new StackLayout();
        sl2.HorizontalOptions = LayoutOptions.Start;
        sl2.VerticalOptions = LayoutOptions.Start;
        sl2.Orientation = StackOrientation.Vertical;
        sl2.Padding = new Thickness(5);



        imgAvatar = new CustomImage();
        imgAvatar.BindingContext = eventoUser;
        imgAvatar.Style = (Style)Resources["leftImageStyle"];


        // Short date and short time in the current culture, joined by the localized word, for
        // example "3/4/2024 alle 18:30" style.
        dataeora = eventoUser.DataOraEvento.ToString("d") + " " + AppResources.alle + " " + eventoUser.DataOraEvento.ToString("t");
        // Each known TipoEvento chooses the description text and the values for message, bold info
        // and attachments. It also writes the CanCambioVisibility, CanElimina and CategoriaEvento
        // flags onto the event itself. That same event later becomes model.EventoAttuale in
        // opzioniEvento_Click. An unknown type leaves all texts empty and the flags unchanged, so
        // the row shows only the user name and date.
        switch ( eventoUser.TipoEvento )
        {
          case "newpublictextpost":
            comando = AppResources.prf_condivisionepost;
            messaggio = eventoUser.Data1;
            eventoUser.CanCambioVisibility = true;
            eventoUser.CanElimina = true;
            eventoUser.CategoriaEvento = "post";
            showAllegati = true;
            break;
          case "replypublictextpost":
            // Italian puts the referenced user's name directly after the phrase. Other languages
            // append "s post" after the name instead.
            if ( Global.TwoLetterLanguage == "it" )
            {
              comando = AppResources.prf_rispostapost + " " + eventoUser.Ref_User + " ";
            }
            else
            {
              comando = AppResources.prf_rispostapost + " " + eventoUser.Ref_User + "s post ";
            }
            user = eventoUser.UserName;
            messaggio = eventoUser.Data1;
            eventoUser.CanCambioVisibility = true;
            eventoUser.CanElimina = true;
            eventoUser.CategoriaEvento = "post";
            showAllegati = true;
            break;
          case "newpublictextcomment":
            comando = AppResources.prf_inseritocommento;
            informazioni = eventoUser.Data2;
            messaggio = eventoUser.Data1;
            eventoUser.CanCambioVisibility = true;
            eventoUser.CanElimina = true;
            eventoUser.CategoriaEvento = "commento";
            break;
          case "replypublictextcomment":
            if ( Global.TwoLetterLanguage == "it" )
            {
              comando = AppResources.prf_rispostacommento + " " + eventoUser.Ref_User + " " + AppResources.durante + " ";
            }
            else
            {
              comando = AppResources.prf_rispostacommento + " " + eventoUser.Ref_User + "s comment " + AppResources.durante + " ";
            }
            user = eventoUser.UserName;
            informazioni = eventoUser.Data2;
            messaggio = eventoUser.Data1;
            eventoUser.CanCambioVisibility = true;
            eventoUser.CanElimina = true;
            eventoUser.CategoriaEvento = "commento";
            break;
          case "newprofilephotopost":
            comando = AppResources.prf_cambiofotoprofilo;
            eventoUser.CanCambioVisibility = true;
            eventoUser.CanElimina = false;
            eventoUser.CategoriaEvento = "profile";
            showAllegati = true;
            break;
          case "changeusername":
            comando = AppResources.prf_cambionomeutente;
            informazioni = eventoUser.Data2;
            eventoUser.CanCambioVisibility = true;
            eventoUser.CanElimina = false;
            eventoUser.CategoriaEvento = "profile";
            break;
          case "firstaccess":
            // The app name resource holds a "<team>" placeholder that is filled with
            // App.SquadraApp.
            comando = AppResources.appname.Replace("<team>", App.SquadraApp) + " " + AppResources.prf_benvenuto;
            eventoUser.CanCambioVisibility = true;
            eventoUser.CanElimina = false;
            eventoUser.CategoriaEvento = "access";
            break;
          case "playervote":
            // "%1" in the resource is replaced by the event's Ref_Id.
            comando = AppResources.prf_votoalgiocatore.Replace("%1", eventoUser.Ref_Id) + " ";
            informazioni = eventoUser.Data2;
            eventoUser.CanCambioVisibility = true;
            eventoUser.CanElimina = false;
            eventoUser.CategoriaEvento = "vote";
            break;
          case "newresponsepoll":
            // "%1" is replaced by Data2, while Data1 becomes the message shown under the row.
            comando = AppResources.prf_nuovotofosondaggio.Replace("%1", eventoUser.Data2) + " ";
            messaggio = eventoUser.Data1;
            eventoUser.CanCambioVisibility = true;
            eventoUser.CanElimina = true;
            eventoUser.CategoriaEvento = "sondaggi";
            break;
          case "changeresponsepoll":
            comando = AppResources.prf_cambiovofosondaggio.Replace("%1", eventoUser.Data2) + " ";
            messaggio = eventoUser.Data1;
            eventoUser.CanCambioVisibility = true;
            eventoUser.CanElimina = true;
            eventoUser.CategoriaEvento = "sondaggi";
            break;
        }

        RowDefinition rd = new RowDefinition();
        Grid gridIn = new Grid();
        gridIn.BindingContext = eventoUser;
        gridIn.Style = (Style)Resources["gridInStyle"];
        gridIn.RowDefinitions = new RowDefinitionCollection();
        rd.Height = GridLength.Auto;
        gridIn.RowDefinitions.Add(rd);

        // Row layout: column 0 auto-sized for the avatar, column 1 star-sized for the text, column
        // 2 auto-sized for the options label.
        Grid grid = new Grid();
        grid.RowDefinitions = new RowDefinitionCollection();
        rd = new RowDefinition();
        rd.Height = GridLength.Auto;
        grid.RowDefinitions.Add(rd);

        grid.ColumnDefinitions = new ColumnDefinitionCollection();

        ColumnDefinition cd1 = new ColumnDefinition();
        ColumnDefinition cd2 = new ColumnDefinition();
        ColumnDefinition cd3 = new ColumnDefinition();

        cd1.Width = GridLength.Auto;
        cd2.Width = GridLength.Star;
        cd3.Width = GridLength.Auto;
        grid.ColumnDefinitions.Add(cd1);
        grid.ColumnDefinitions.Add(cd2);
        grid.ColumnDefinitions.Add(cd3);
        if ( imgAvatar != null )
          grid.Children.Add(imgAvatar, 0, 0);

        Span span = null;
        FormattedString fmtMain = new FormattedString();

        double fontSize = 16;
        // Empty parts are skipped, so a span exists only for non-empty text. For example,
        // newpublictextcomment gives a bold user name, then " " plus the comment phrase, then " "
        // plus Data2 in bold.
        if ( user != "" )
        {
          span = new Span();
          span.Text = user;
          span.FontSize = fontSize;
          span.FontAttributes = FontAttributes.Bold;
          fmtMain.Spans.Add(span);
        }
        if ( comando != "" )
        {
          span = new Span();
          span.Text = " " + comando;
          span.FontSize = fontSize;
          span.FontAttributes = FontAttributes.None;
          fmtMain.Spans.Add(span);
        }
        if ( informazioni != "" )
        {
          span = new Span();
          span.Text = " " + informazioni;
          span.FontSize = fontSize;
          span.FontAttributes = FontAttributes.Bold;
          fmtMain.Spans.Add(span);
        }

        CustomLabel labelMain = new CustomLabel();
        labelMain.BindingContext = eventoUser;
        labelMain.FormattedText = fmtMain;
        labelMain.Style = (Style)Resources["labelMediumStyle"];
        // Clicking the description opens the referenced user's profile, if the event has one.
        labelMain.Click += MainLabel_Click;
        sl2.Children.Add(labelMain);

        if ( dataeora != "" )
        {
          StackLayout sl3 = new StackLayout();
          sl3.Orientation = StackOrientation.Horizontal;
          lblData = new CustomLabel();
          lblData.Text = dataeora;
          lblData.Style = (Style)Resources["labelSmallStyle"];






          sl3.Children.Add(lblData);
          CustomImage imgVisibility = new CustomImage();
          imgVisibility.BindingContext = eventoUser;
          imgVisibility.Style = (Style)Resources["visibilityImageStyle"];

          sl3.Margin = new Thickness(10, 0);
          sl3.Children.Add(imgVisibility);
          sl2.Children.Add(sl3);
        }
        grid.Children.Add(sl2, 1, 0);
        // The "..." options label is added only when viewing this installation's own profile. Its
        // Tag and BindingContext both hold the event.
        if ( Impostazioni.InstallationId == model.ProfiloEnt.InstallationId )
        {



          labelVisibility = new CustomLabel();
          labelVisibility.BindingContext = eventoUser;
          labelVisibility.Style = (Style)Resources["labelMediumStyle"];
          labelVisibility.Margin = new Thickness(10);
          labelVisibility.Text = "...";

          labelVisibility.FontAttributes = FontAttributes.Bold;
          labelVisibility.Tag = eventoUser;
          labelVisibility.Click += opzioniEvento_Click;
          grid.Children.Add(labelVisibility, 2, 0);
        }


        sl.Children.Add(grid);
        if ( messaggio != "" )
        {
          Label lbl2 = new Label();
          lbl2.Text = messaggio;
          lbl2.Style = (Style)Resources["labelPostStyle"];
          sl.Children.Add(lbl2);
        }

        // Attachments are shown only for post and profile-photo events. One image uses a single
        // column at 256x256, and two or more use two columns at 192x192. Each item must be an
        // absolute URI string, because the Uri constructor throws otherwise.
        if ( showAllegati && eventoUser.Allegati != null && eventoUser.Allegati.Count > 0 )
        {
          RepeatableWrapLayout wl = new RepeatableWrapLayout();
          if ( eventoUser.Allegati.Count > 1 )
          {
            wl.UniformColumns = 2;
          }
          else
          {
            wl.UniformColumns = 1;
          }
          wl.Spacing = 5;
          wl.Margin = new Thickness(5);

          foreach ( string item in eventoUser.Allegati )
          {
            var imageSource = ImageSource.FromUri(new Uri(item));

            CustomImage devImg = new CustomImage();
            devImg.Source = imageSource;

            if ( eventoUser.Allegati.Count > 1 )
            {
              devImg.HeightRequest = 192;
              devImg.WidthRequest = 192;
            }
            else
            {
              devImg.HeightRequest = 256;
              devImg.WidthRequest = 256;
            }
            wl.Children.Add(devImg);
          }
          sl.Children.Add(wl);
        }

        BoxView box = new BoxView();
        box.Style = (Style)Resources["separatorBoxStyle"];
        sl.Children.Add(box);

        gridIn.Children.Add(sl);
        slAllEvents.Children.Add(gridIn);
      }
      // The flag is read from the model at build time, so the button appears only if the flag was
      // already set when the list was rebuilt.
      if ( model.CaricaAltriEventiIsVisible )
      {
        var btnAltriEventi = new Button();
        btnAltriEventi.Text = "Carica altri eventi";
        btnAltriEventi.Clicked += BtnCaricaAltriEventi_Clicked;
        btnAltriEventi.HeightRequest = 50;
        btnAltriEventi.Margin = new Thickness(10, 5);
        slAllEvents.Children.Add(btnAltriEventi);
      }
      // This fixed 360-high cell is appended even when no banner is placed in it.
      Grid gr = new Grid();
      gr.HeightRequest = 360;


      // The banner is skipped if an ad was already clicked today, banners are turned off, or this
      // is the ad-free version. App.TipoBanner chooses between the two ad view implementations.
      if ( !App.HideBannerForToday && App.ShowBanner && !Entities.Impostazioni.AdFreeVersion )
      {
        if ( App.TipoBanner == App.TipoBannerEnum.AdMob )
        {
          ad1 = new Common.CustomAdGMSView();
        }
        else
        {
          ad1 = new Common.CustomAdHMSView();
        }
        ad1.AdUnitSize = "medium";
        ad1.AdClicked += Ad_AdClicked;
        gr.Children.Add((View)ad1);
      }

      slAllEvents.Children.Add(gr);

      // The built tree is attached on the UI thread, whatever thread ran the building code.
      Device.BeginInvokeOnMainThread(async () =>
      {
        scr.Content = slAllEvents;
        profileView.Content = scr;
      });
    }
    /// <summary>
    /// Passes an empty string as the command parameter.
    /// </summary>
    private void BtnCaricaAltriEventi_Clicked(object sender, EventArgs e)
    {
      model.CaricaAltriEventiCommand.Execute("");
    }
    private async void MainLabel_Click(object sender, EventArgs e)
    {
      View v = (View)sender;

      // The event comes from the label's BindingContext, set in CreaProfileList. Events with no
      // Ref_InstallationId are ignored.
      userEvent = (UserEvent)((CustomLabel)v).BindingContext;
      if ( userEvent != null && userEvent.Ref_InstallationId != null && userEvent.Ref_InstallationId != "" )
      {
        // Saves the current profile before the new page's constructor takes over the shared model.
        // This lets ProfilePage_Appearing restore it later.
        _profiloMostrato = model.ProfiloEnt;
        _profiloPage = new ProfilePage();
        await Navigation.PushAsync(_profiloPage);

        NavigationPage.SetHasBackButton(_profiloPage, true);
        ProfiloEnt profilo = new ProfiloEnt();
        profilo.InstallationId = userEvent.Ref_InstallationId;
        profilo.UserName = userEvent.Ref_User;
        profilo.Avatar = "avatar.png";
        profilo.DeviceId = "";
        // The referenced profile is built only from the event's Ref_InstallationId and Ref_User,
        // with a default avatar and empty DeviceId. It is then loaded into the shared model that
        // the pushed page is already bound to.
        App.ProfileModel.Inizializza(profilo.InstallationId);
        App.ProfileModel.VisualizzaProfiloCommand.Execute(profilo);
      }
    }


    public void Ad_AdClicked(object sender, EventArgs e)
    {
      // The flag stops later CreaProfileList calls from adding a banner.
      App.HideBannerForToday = true;
      CheckForBanner();
    }

    private async void opzioniEvento_Click(object sender, EventArgs e)
    {
      View v = (View)sender;

      try
      {
        // Walks the tree built in CreaProfileList. The sender's parent is the row grid, and two
        // levels above that is the per-event outer grid inside slAllEvents. That outer grid's Y
        // plus the label's Y gives the scroll offset.
        var gridIn = (View)v.Parent;
        var eventContainer = (View)gridIn.Parent.Parent;
        double y = eventContainer.TranslationY + eventContainer.Y + v.Y;
        await scr.ScrollToAsync(0, y, true);
        // The row grid has no BindingContext of its own, so it inherits the event from the outer
        // grid.
        userEvent = (UserEvent)((Grid)gridIn).BindingContext;
        model.EventoAttuale = userEvent;
        model.OpzioniEventoIsVisible = true;
      }
      catch { }



    }

    /// <summary>
    /// Close label and close button share the same handler, which hides the options panel.
    /// </summary>
    private void LblClose_Click(object sender, EventArgs e)
    {
      chiudiOpzioniEvento_Click(sender, e);
    }
    private void chiudiOpzioniEvento_Click(object sender, EventArgs e)
    {
      model.OpzioniEventoIsVisible = false;
    }

    private async void editUser_click(object sender, EventArgs e)
    {
      // Both settings commands run before the push, so the settings model is set up for the user
      // section when the page appears.
      _impostazioniPage = new ImpostazioniPage();
      Global.PaginaAttuale = Global.PagineAppEnum.Impostazioni;
      App.ImpostazioniModel.VisualizzaImpostazioniCommand.Execute("");
      App.ImpostazioniModel.VisualizzaImpostazioniUtenteCommand.Execute("");
      await Navigation.PushAsync(_impostazioniPage);
      NavigationPage.SetHasBackButton(_impostazioniPage, true);
    }
    private void vibrazioneButton_Click(Object sender, EventArgs e)
    {
      // Checks CanVibrate first and vibrates only when the device supports it.
      if ( Global.VibrationService.CanVibrate )
      {
        Global.VibrationService.Vibrate();
      }
    }
    private void chiudiPrivacyEventi_Click(object sender, System.EventArgs e)
    {
      ControllaVibrazione();
    }
  }
}
