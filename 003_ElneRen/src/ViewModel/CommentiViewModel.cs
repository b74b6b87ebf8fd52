/*
 * Drives a comments page: it loads the comments for an item through a cloud service, lets the user
 * write a new comment or reply, checks the text against a blocked-word list, saves it and notifies
 * other commenters. The commands created in the constructor are the entry points the page binds
 * to. VisualizzaCommenti has to run first, because it stores the CommentiEventArgs that every
 * later save reads for type, id, source and data id. AggiungiReplica stages a reply in
 * _replicaAlCommento, and ConfermaCommento consumes it, with _saving stopping confirmations from
 * overlapping. The View reference is used for focus, scrolling, alerts and the banner.
 */
using System;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using ElneRen.Common;
using ElneRen.Entities;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ElneRen.Resx;
using Xamarin.Forms;
using ElneRen.Services;
using Plugin.Settings;

namespace ElneRen.ViewModel
{
    public class CommentiViewModel : ModelBase
    {
		/// <summary>
		/// Has to be set by the page before the commands run: VisualizzaCommenti, AggiungiReplica,
		/// AggiungiCommento and ConfermaCommento call it without a null check, and only the
		/// InserisciCommentoVisible setter guards against null.
		/// </summary>
		public Views.CommentiPage View;
		private ICloudService ParseServiceCommenti;

		/// <summary>
		/// Set when ConfermaCommento starts and cleared on each of its exits, including a failed
		/// insert, so a second tap while a save is being awaited does nothing.
		/// </summary>
		private bool _saving = false;

        public CommentiViewModel()
        {
			// Each can-execute delegate here returns true, so the commands stay enabled; checks
			// such as the favourite-team test are made inside the handlers instead.
			VisualizzaCommentiCommand = new AsyncCommand<CommentiEventArgs>(new Func<CommentiEventArgs, Task>(VisualizzaCommenti), new Func<bool>(CanVisualizzaCommenti));
			AggiungiCommentoCommand = new RelayCommand(AggiungiCommento, new Func<bool>(CanAggiungiCommento));
			ConfermaCommentoCommand = new RelayCommand(ConfermaCommento, new Func<bool>(CanConfermaCommento));
			AnnullaCommentoCommand = new RelayCommand(AnnullaCommento, new Func<bool>(CanAnnullaCommento));
			AggiungiReplicaCommand = new RelayCommand<Commento>(AggiungiReplica, new Func<Commento, bool>(CanAggiungiReplica));

			ApriDettaglioAvatarCommand = new RelayCommand<Object>(ApriDettaglioAvatar, new Func<Object, bool>(CanApriDettaglioAvatar));
			ChiudiDettaglioAvatarCommand = new RelayCommand<Object>(ChiudiDettaglioAvatar);

			SegnalaCommentoCommand = new AsyncCommand<Object>(new Func<Object, Task>(SegnalaCommento), new Func<bool>(CanSegnalaCommento));

			// View is still null at this point, so the setter only raises the notification and
			// hides the avatar detail, without touching the banner.
			InserisciCommentoVisible = false;

			// One service instance is kept and shared by loading, inserting, reporting and
			// notifications.
			ParseServiceCommenti= App.CreateService.CloudService();
		}

		string _replyToId = "";
		string _replyToUser = "";
		int _maxResults = 10;

		#region Lista Commenti

		#region VisualizzaCommentiCommand
		public AsyncCommand<CommentiEventArgs> VisualizzaCommentiCommand { get; private set; }
		private bool CanVisualizzaCommenti() { return true; }
		#endregion

		public async Task VisualizzaCommenti(CommentiEventArgs commentiArgs)
		{
			#region IntroBlog
			// Reads the persisted flag, defaulting to false; when it is false and the terms still
			// have to be shown, the terms panel opens unaccepted before the list loads.
			Common.Global.VisualizzaIntroBlog = CrossSettings.Current.GetValueOrDefault("IntroBlogVisualizzato", false, null);

			if (!Common.Global.VisualizzaIntroBlog && TermsOfUseDaVisualizzare)
			{
				TermsOfUseAccepted = false;
				Common.Global.VisualizzaIntroBlog = false;
				TermsOfUseIsVisible = true;
			}
			#endregion

			BusyRunning = true;

			// Resets the compose-area avatar to the current user, because ApriDettaglioAvatar may
			// have replaced it with another commenter's.
			Avatar = new DettaglioAvatarUser() { UserName = Impostazioni.UserName, AvatarLink = Impostazioni.AvatarLink };

			OpzioniCommentoIsVisible = false;
			TestoCommento = "";

			// A null argument reuses the stored CommentiEnt, so a refresh reloads the same thread;
			// on the first call the argument must be non-null or the next line dereferences a null
			// field.
			if (commentiArgs != null)
			{
				CommentiEnt = commentiArgs;
			}

			CommentiList = await GetListaCommenti(CommentiEnt.Tipo, CommentiEnt.Id, CommentiEnt.Fonte, CommentiEnt.DataId);

			// Passes null when the loaded list is empty.
			View.ScrollToPrimoCommento(CommentiList.FirstOrDefault());

			// Focus on the text box is requested only when the caller asked for it through
			// FocusTesto.
			if (commentiArgs != null && commentiArgs.FocusTesto)
			{
				View.SetFocusCommento();
			}

			BusyRunning = false;
		}

		#endregion

		#region Dati del Post

		#region "Enabled  View"
		private bool _commentiListIsEnabled;
		public bool CommentiListIsEnabled
		{
			get { return _commentiListIsEnabled; }
			set
			{
				_commentiListIsEnabled = value;
				RaisePropertyChanged("CommentiListIsEnabled");
			}
		}

		private double _commentiListOpacity;
		public double CommentiListOpacity
		{
			get { return _commentiListOpacity; }
			set
			{
				_commentiListOpacity = value;
				RaisePropertyChanged("CommentiListOpacity");
			}
		}
		#endregion

		#endregion

		#region Lista Commenti

		#region CommentiList
		private List<Commento> _commentiList;
		public List<Commento> CommentiList
		{
			get { return _commentiList; }
			set
			{
				_commentiList = value;
				RaisePropertyChanged("CommentiList");
			}
		}
		#endregion

		#endregion

		#region Aggiungi Replica
		#region ReplicaAlCommento
		private Commento _replicaAlCommento;
		public Commento ReplicaAlCommento
		{
			get { return _replicaAlCommento; }
			set
			{
				_replicaAlCommento = value;
				RaisePropertyChanged("ReplicaAlCommento");
			}
		}
		#endregion

		#region AggiungiReplicaCommand
		public RelayCommand<Commento> AggiungiReplicaCommand { get; private set; }

		private bool CanAggiungiReplica(Commento commento)
		{
			return true;
		}

		private void AggiungiReplica(Commento commento)
		{
			// Both replies and new comments are refused while no favourite team is set.
			if (Common.Global.SquadraPreferita == null)
				return;

			// Writes the backing field, keeping only a stub: the parent's Id, user and
			// installation id, with IsReply true. ConfermaCommento later reads these to fill the
			// reply fields and to choose whom to notify, and the change notifications are raised
			// by hand just below.
			_replicaAlCommento = new Commento()
			{
				Id_Reply = commento.Id.ToString(),
				Id = commento.Id,
				User = commento.User,
				InstallationId = commento.InstallationId,
				IsReply = true
			};

			RaisePropertyChanged("ReplicaAlCommento");
			InserisciCommentoVisible = true;
			RaisePropertyChanged("Avatar");
			RaisePropertyChanged("ReplicaAIsVisible");

			View.SetFocusCommento();
		}

		#region " ReplicaAIsVisible "

		/// <summary>
		/// True only while a reply stub is staged; AggiungiCommento clears it by setting
		/// ReplicaAlCommento to null.
		/// </summary>
		public bool ReplicaAIsVisible
		{
			get
			{
				return (ReplicaAlCommento != null && ReplicaAlCommento.IsReply == true);
			}

		}

		#endregion

		#endregion

		#endregion

		#region Aggiungi Commento
		#region AggiungiCommentoCommand
		public RelayCommand AggiungiCommentoCommand { get; private set; }
		private bool CanAggiungiCommento() { return true; }

		private void AggiungiCommento()
		{
			if (Common.Global.SquadraPreferita == null)
				return;

			// A missing user name is loaded before the compose area opens, so the saved comment
			// carries one.
			if (Impostazioni.UserName == null || Impostazioni.UserName == "")
			{
				App.ImpostazioniModel.CaricaUserName();
			}

			TestoCommento = "";
			InserisciCommentoVisible = true;
			RaisePropertyChanged("Avatar");
			ReplicaAlCommento = null;
			RaisePropertyChanged("ReplicaAIsVisible");

			View.SetFocusCommento();
		}

		#endregion

		public string AvatarLink
		{
			get
			{
				return Impostazioni.AvatarLink;
			}
		}

		#region TestoCommento
		private string _testoCommento;
		public string TestoCommento
		{
			get { return _testoCommento; }
			set
			{
				_testoCommento = value;
				RaisePropertyChanged("TestoCommento");
			}
		}
		#endregion

		#region ReplicaAlCommentoVisible
		private bool _replicaAlCommentoVisible;
		public bool ReplicaAlCommentoVisible
		{
			get { return _replicaAlCommentoVisible; }
			set
			{
				_replicaAlCommentoVisible = value;
				RaisePropertyChanged("ReplicaAlCommentoVisible");
			}

		}
		#endregion

		#region InserisciCommentoVisible
		private bool _inserisciCommentoVisible;
		public bool InserisciCommentoVisible
		{
			get { return _inserisciCommentoVisible; }
			set
			{
				// Side effects: the banner is hidden while composing and shown again afterwards,
				// and opening the compose area also closes the avatar detail panel.
				_inserisciCommentoVisible = value;
				RaisePropertyChanged("InserisciCommentoVisible");

				if (View != null)
				{
					if (_inserisciCommentoVisible)
						View.NascontiBanner();
					else
						View.VisualizzaBanner();
				}

				if (value)
				{
					DettaglioAvatarIsVisible = false;
				}
			}
		}
		#endregion

		#region ConfermaCommentoCommand
		public RelayCommand ConfermaCommentoCommand { get; private set; }
		private bool CanConfermaCommento() { return true; }

		private async void ConfermaCommento()
		{
			if (!_saving)
			{
				_saving = true;
				BusyRunning = true;
				InserisciCommentoVisible = false;

				// Pushes the editor's current text into TestoCommento so the check below reads
				// what the user typed.
				View.UpdateSourceBinding();

				// Empty or whitespace-only text skips both the word check and the save, but
				// BusyRunning and _saving are still reset at the end.
				bool sendCheck = _testoCommento != null && _testoCommento.Trim() != "";

				if (sendCheck)
					sendCheck = await ControlloCommento();

				if (sendCheck)
				{
					// A plain comment gets a stub with IsReply false, so the lines below can read
					// IsReply and Id without null checks.
					if (_replicaAlCommento == null)    // Commento Normale
						_replicaAlCommento = new Commento() { IsReply = false };

					// Example: a reply to comment 42 gets Id_Reply "42" and the parent's user and
					// installation, while a plain comment gets "0" and empty strings. The entry is
					// sent with IsReply false even for replies; Id and IsReply are fixed after
					// insertion.
					var commento = new Commento
					{
						TipoCommento = CommentiEnt.Tipo,
						DataOra = DateTime.Now,
						MatchId = CommentiEnt.Id,
						FonteId = CommentiEnt.Fonte,
						DataId = CommentiEnt.DataId,
						FixtureId = "",
						Match = "",

						TestoCommento = _testoCommento,
						User = Impostazioni.UserName,
						DeviceId = Impostazioni.DeviceId,
						InstallationId = Impostazioni.InstallationId,
						VotiDown = 0,
						VotiUp = 0,

						Id_Reply = _replicaAlCommento.IsReply ? _replicaAlCommento.Id.ToString() : "0",
						User_Reply = _replicaAlCommento.IsReply ? _replicaAlCommento.User : "",
						User_InstallationIdReply = _replicaAlCommento.IsReply ? _replicaAlCommento.InstallationId : "",

						DataOraShort = DateTime.Now.ToString("t"),
						Visible = true,

						IsReply = false,
						Avatar = Avatar.AvatarLink
					};

					// If the insert throws, the method resets the busy state and returns, leaving
					// the typed text and any staged reply in place.
					int objectId;
					try
					{
						objectId = await InserisciCommento(commento);
					}
					catch (Exception)
					{
						BusyRunning = false;
						_saving = false;
						return;
					}

					// A reply takes its parent's Id so it sorts inside the parent's thread,
					// whereas a top-level comment takes the id returned by the service and an
					// empty Id_Reply.
					if (_replicaAlCommento != null && _replicaAlCommento.IsReply)     // Commento in Risposta
					{
						commento.Id = _replicaAlCommento.Id;
						commento.IsReply = true;
					}
					else
					{
						commento.Id = objectId;
						commento.IsReply = false;
						commento.Id_Reply = "";
					}

					if (CommentiList.Count == 0)
						CommentiList.Add(commento);
					else
						CommentiList.Insert(0, commento);

					// Reassigning the property raises CommentiList, which the in-place Insert does
					// not. Id descending puts newer threads first, and Id_Reply then puts the
					// parent before its replies, e.g. parent 42 with "" ahead of a reply 42 with
					// "42". DataOra then orders the replies by time.
					CommentiList = CommentiList.Cast<Commento>()
							.OrderByDescending(c => c.Id)
							.ThenBy(c => c.Id_Reply)
							.ThenBy(c => c.DataOra).ToList();

					// Only a new top-level comment scrolls to the top, because a reply sits inside
					// its parent's thread.
					if (!_replicaAlCommento.IsReply)
					{
						View.ScrollToPrimoCommento(CommentiList.First());
					}

					App.NotizieModel.AggiornaLikeNotizie(CommentiEnt.Fonte);

					// Used as a set of installation ids, so each installation in the list is
					// notified once and the author's own is skipped. Example: entries from A, B
					// and A, written by C, notify A and B only.
					var utentiInseritiACuiMandareNotifica = new Dictionary<string, string>();

					if (!commento.IsReply)
					{
						foreach (var commentoInLista in CommentiList.ToList())
						{
							if (!utentiInseritiACuiMandareNotifica.ContainsKey(commentoInLista.InstallationId)
								&& commentoInLista.InstallationId != commento.InstallationId)
							{
								utentiInseritiACuiMandareNotifica.Add(commentoInLista.InstallationId, commentoInLista.InstallationId);

								// The list entry is temporarily rewritten so the notification
								// carries the current time, this thread's source, data id and
								// match id, and goes out as a non-reply; only the time and the
								// reply flag are restored afterwards.
								var dataOraInLista = commentoInLista.DataOra;
								var isReplyInLista = commentoInLista.IsReply;
								commentoInLista.DataOra = DateTime.Now;
								commentoInLista.IsReply = false;
								commentoInLista.FonteId = CommentiEnt.Fonte;
								commentoInLista.DataId = CommentiEnt.DataId;
								commentoInLista.MatchId = commento.MatchId;
								// Awaited, then the entry's time and reply flag are put back.
								// AggiungiNotifica swallows its own exceptions, so a failed
								// notification does not stop the loop.
								await AggiungiNotifica(commentoInLista, Avatar.AvatarLink);
								commentoInLista.DataOra = dataOraInLista;
								commentoInLista.IsReply = isReplyInLista;
							}

						}
					}
					else
					{
						// A reply notifies only the parent's author, and nobody when users reply
						// to their own comment; before sending, the stub is retagged "news" with
						// an empty match id.
						if (_replicaAlCommento.InstallationId != Impostazioni.InstallationId)
						{
							_replicaAlCommento.TipoCommento = "news";
							_replicaAlCommento.DataOra = DateTime.Now;
							_replicaAlCommento.FonteId = CommentiEnt.Fonte;
							_replicaAlCommento.DataId = CommentiEnt.DataId;
							_replicaAlCommento.MatchId = "";
							AggiungiNotifica(_replicaAlCommento, Avatar.AvatarLink);
						}
					}

					// Clears the staged reply and the text, so the next compose is a plain comment
					// unless AggiungiReplica runs again.
					_replicaAlCommento = null;
					TestoCommento = "";
				}

				BusyRunning = false;
				_saving = false;
			}
		}

		#endregion

		#region AnnullaCommentoCommand
		public RelayCommand AnnullaCommentoCommand { get; private set; }
		private bool CanAnnullaCommento() { return true; }

		private void AnnullaCommento()
		{
			InserisciCommentoVisible = false;
			TestoCommento = "";
		}

		private async Task<bool> ControlloCommento()
		{
			// Text that fails the blocked-word check shows an alert titled with the app name, with
			// "<team>" replaced by the team, and the save is cancelled.
			if (!Common.Global.ParoleBloccate.ParolaCorretta(_testoCommento))
			{
				var messaggio = AppResources.testobloccato;
				await View.DisplayAlert(AppResources.appname.Replace("<team>", App.SquadraApp), messaggio, "Ok");

				return false;
			}

			return true;
		}
		#endregion

		#region CambioNomeUtenteIsVisible
		private bool _cambioNomeUtenteVisible;
		public bool CambioNomeUtenteVisible
		{
			get
			{
				// True when the user name contains "guest" in any casing, e.g. "Guest_12".
				if (Impostazioni.UserName != null && Impostazioni.UserName.ToLower().Trim().IndexOf("guest") > -1)
					return true;

				return false;
			}
		}
		#endregion

		#endregion

		#region Opzioni Singolo Post

		#region CommentoAttuale
		public Commento CommentoAttuale { get; set; }
		#endregion

		#region OpzioniCommentoIsVisible
		private bool _opzioniCommentoIsVisible;
		public bool OpzioniCommentoIsVisible
		{
			get { return _opzioniCommentoIsVisible; }
			set
			{
				_opzioniCommentoIsVisible = value;
				RaisePropertyChanged("OpzioniCommentoIsVisible");

				// Opening the options panel disables the list and dims it to 0.6 opacity, and
				// closing the panel restores it to enabled and fully opaque.
				if (_opzioniCommentoIsVisible)
				{
					CommentiListIsEnabled = false;
					CommentiListOpacity = 0.6;
				}
				else
				{
					CommentiListIsEnabled = true;
					CommentiListOpacity = 1;
				}
			}
		}
		#endregion

		#region SegnalaCommentoCommand
		public AsyncCommand<Object> SegnalaCommentoCommand { get; private set; }
		private bool CanSegnalaCommento() { return true; }

		public async Task SegnalaCommento(Object o)
		{
			// Reports CommentoAttuale, which the page must set before this runs; the confirmation
			// alert is shown through the main model's page, and then the options panel closes.
			ParseServiceCommenti.SegnalaCommento(CommentoAttuale);
			await App.MainModel.View.DisplayAlert(AppResources.appname.Replace("<team>", App.SquadraApp), AppResources.postsegnalato, AppResources.ok);
			OpzioniCommentoIsVisible = false;
		}
		#endregion

		private bool _postListIsEnabled;
		public bool PostListIsEnabled
		{
			get { return _postListIsEnabled; }
			set
			{
				_postListIsEnabled = value;
				RaisePropertyChanged("PostListIsEnabled");
			}
		}

		private double _postListOpacity;
		public double PostListOpacity
		{
			get { return _postListOpacity; }
			set
			{
				_postListOpacity = value;
				RaisePropertyChanged("PostListOpacity");
			}
		}

		#endregion

		#region Dettaglio Avatar
		#region DettaglioAvatarIsVisible
		private bool _dettaglioAvatarIsVisible;
		public bool DettaglioAvatarIsVisible
		{
			get
			{
				return _dettaglioAvatarIsVisible;
			}
			set
			{
				_dettaglioAvatarIsVisible = value;
				RaisePropertyChanged("DettaglioAvatarIsVisible");
			}
		}
		#endregion

		#region ApriDettaglioAvatarCommand
		public RelayCommand<Object> ApriDettaglioAvatarCommand { get; private set; }
		private bool CanApriDettaglioAvatar(object commento) { return true; }


		public void ApriDettaglioAvatar(object commento)
		{
			// A direct cast, so the command has to be bound with a Commento; any other argument
			// throws InvalidCastException.
			Commento com = (Commento)commento;

			// Replaces the shared Avatar with the tapped commenter's details; VisualizzaCommenti
			// resets it to the current user on the next load.
			Avatar = new DettaglioAvatarUser()
			{
				UserName = com.User,
				AvatarLink = com.Avatar
			};
			RaisePropertyChanged("Avatar");
			DettaglioAvatarIsVisible = true;
		}
		#endregion

		#region ChiudiDettaglioAvatarCommand
		public RelayCommand<Object> ChiudiDettaglioAvatarCommand { get; private set; }
		public void ChiudiDettaglioAvatar(object arg)
		{
			DettaglioAvatarIsVisible = false;
		}
		#endregion

		#region Avatar
		private DettaglioAvatarUser _avatar;
		public DettaglioAvatarUser Avatar
		{
			get
			{
				return _avatar;
			}
			set
			{
				_avatar = value;
				RaisePropertyChanged("Avatar");
			}
		}
		#endregion

		#endregion

		private string _statusBarText = "";

		private bool _statusBarVisible;

		private bool _progressBarVisible;

		#region Parse Calls

		#region CommentiEnt
		CommentiEventArgs CommentiEnt;
		#endregion

		private async Task<List<Commento>> GetListaCommenti(string tipoCommento, string commentoId, string fonte, string dataId)
        {
			// The service takes the id before the type, unlike this wrapper's parameters, plus a
			// trailing false.
			var ret = await ParseServiceCommenti.GetListaCommenti(commentoId, tipoCommento, fonte, dataId, false);
			return ret;
		}

		private async Task<int> InserisciCommento(Commento commento)
		{
			var ret = await ParseServiceCommenti.InserisciCommento(commento);
			return ret;          
		}

		/// <summary>
		/// Returns the service's result, or false when the call throws.
		/// </summary>
		public async Task<bool> AggiungiNotifica(Commento commento, string avatarLink)
		{
			bool ret = false;
			try
			{
				ret = await ParseServiceCommenti.AddCommentNotify(commento, avatarLink);
			}
			catch (Exception)
			{
			}

			return ret;
		}
		#endregion

	}
}
