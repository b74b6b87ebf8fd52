/*
 * Manages the user's list of news sources for push notifications: which are selected, their
 * priority order, and whether news is grouped. Inizializza loads the saved list from local storage
 * or builds defaults, reconciles it with the sources known to App.NotizieModel, renumbers
 * priorities and applies the selection limit. Selecting, moving up or down, and undoing each save
 * the list back and set RileggiNotizie so the news view reloads. A snapshot taken at load or undo
 * lets VerificaSeNotizieModificate tell whether the user changed anything.
 */
using GalaSoft.MvvmLight.Command;
using ElneRen.Common;
using ElneRen.Entities;
using ElneRen.Resx;
using ElneRen.Services;
using ElneRen.Views;
using Plugin.Settings;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace ElneRen.ViewModel
{
    public class SceltaNotizieModel : ModelBase
    {
        private ICloudService parseService;
        public SceltaNotizieModel()
        {
            PrioritaNotiziaUpCommand = new RelayCommand<SceltaNotiziaEnt>(PrioritaNotiziaUp, CanPrioritaNotiziaUp);
            PrioritaNotiziaDownCommand = new RelayCommand<SceltaNotiziaEnt>(PrioritaNotiziaDown, CanPrioritaNotiziaDown);
            UndoSceltaNotizieCommand = new AsyncCommand(UndoSceltaNotizie, CanUndoSceltaNotizie);
        }
        public SceltaNotiziePage View { get; set; }
        public async Task Inizializza()
        {
            _notizieRaggruppate = App.NotizieModel.NotizieRaggruppate;
            _sceltaNotizieList = new List<SceltaNotiziaEnt>();
            // The service must exist before CaricaSceltaPushNotizie, which reads and saves through
            // it.
            parseService = App.CreateService.CloudService();
            await CaricaSceltaPushNotizie();
            // Renumbering makes priorities run 1..n in list order, which the up and down commands
            // depend on.
            RinumeraNotizie();
            ControllaNumeroPushNotizie();
            RaisePropertyChanged("NotizieRaggruppate");
            RaisePropertyChanged("SceltaNotizieList");
        }
        private bool _notizieRaggruppate;
        public bool NotizieRaggruppate
        {
            get { return _notizieRaggruppate; }
            set
            {
                if (_notizieRaggruppate != value)
                {
                    _notizieRaggruppate = value;
                    RaisePropertyChanged("NotizieRaggruppate");
                    // Besides notifying, the new value goes to the news model, forces a reload,
                    // and is stored in settings under "NotizieRaggruppate".
                    App.NotizieModel.NotizieRaggruppate = value;
                    App.NotizieModel.RileggiNotizie = true;
                    // Assigning a fresh copy of the list raises the SceltaNotizieList change so
                    // bound views redraw.
                    SceltaNotizieList = SceltaNotizieList.ToList();
                    CrossSettings.Current.AddOrUpdateValue("NotizieRaggruppate", value);
                }
            }
        }

        private IList<SceltaNotiziaEnt> _sceltaNotizieList;
        public IList<SceltaNotiziaEnt> SceltaNotizieList
        {
            get { return _sceltaNotizieList; }
            set
            {
                _sceltaNotizieList = value;
                RaisePropertyChanged("SceltaNotizieList");
            }
        }
        /// <summary>
        /// Snapshot of the list as loaded or reset; its items are separate copies, so later edits
        /// leave it unchanged.
        /// </summary>
        private IList<SceltaNotiziaEnt> _sceltaNotizieOldList;

        public void SceltaNotizia(SceltaNotiziaEnt ent)
        {
            if (ent == null)
            {
                return;
            }
            
            // The limit is re-applied after each toggle so unselected sources are disabled or
            // re-enabled at once.
            ControllaNumeroPushNotizie();
            SalvaSceltaPushNotizie();
            // Source names are matched ignoring case, with both sides lowered, and the matching
            // source's PushNotification follows the selection.
            var notizia = App.NotizieModel.FontiList.Where(s => s.Key.ToLower() == ent.Descrizione.ToLower()).FirstOrDefault();
            if (notizia!=null)
            {
                notizia.PushNotification = ent.Selezionato;
            }
            App.NotizieModel.RileggiNotizie = true;
        }

        public void ControllaNumeroPushNotizie()
        {
            // With MaxFontiNewsPush 3, three selected sources make 3 > 2 true and every unselected
            // source is disabled; unticking one leaves 2 and they are enabled again. Selected
            // sources are not touched here.
            if (_sceltaNotizieList.Where(n => n.Selezionato).Count() > Global.MaxFontiNewsPush - 1)
            {
                foreach (var notizia in _sceltaNotizieList.Where(n => !n.Selezionato))
                {
                    notizia.IsEnabled = false;
                }
            }
            else
            {
                foreach (var notizia in _sceltaNotizieList.Where(n => !n.Selezionato))
                {
                    notizia.IsEnabled = true;
                }
            }
        }


        private async Task CaricaSceltaPushNotizie()
        {
            // The saved list is read only when "NotizieModificate" is true, the default; after an
            // undo it is false, the list stays empty and defaults are rebuilt.
            if (CrossSettings.Current.GetValueOrDefault("NotizieModificate", true))
            {

                // A single-team app, no favourite team, or a multi-team favourite share one
                // storage key; any other favourite gets its own key suffixed with the team name.
                // SalvaSceltaPushNotizie picks the key the same way.
                if (!App.MultiTeam)
                {
                    _sceltaNotizieList = await parseService.LeggiDatiDaLocale<IList<SceltaNotiziaEnt>>("SceltaPushNotizie2", _sceltaNotizieList);
                }
                else if (Global.SquadraPreferita == null || Global.SquadraPreferita.MultiTeam)
                {
                    _sceltaNotizieList = await parseService.LeggiDatiDaLocale<IList<SceltaNotiziaEnt>>("SceltaPushNotizie2", _sceltaNotizieList);
                }
                else
                {
                    _sceltaNotizieList = await parseService.LeggiDatiDaLocale<IList<SceltaNotiziaEnt>>($"SceltaPushNotizie2_{Global.SquadraPreferita.Nome}", _sceltaNotizieList);
                }
            }
            if (_sceltaNotizieList == null || _sceltaNotizieList.Count == 0)
            {
                InizializzaFonti();
            }

            _sceltaNotizieOldList = new List<SceltaNotiziaEnt>();

            if (App.NotizieModel.FontiList != null)
            {
                foreach (var notizia in App.NotizieModel.FontiList)
                {
                    SceltaNotiziaEnt nuovaNotizia = null;
                    nuovaNotizia = _sceltaNotizieList.Where(s => s.Descrizione.ToLower() == notizia.Key.ToLower()).FirstOrDefault();
                    // Sources disabled in the news model are dropped from the choices; enabled
                    // ones missing from the saved list are added unselected.
                    if (!notizia.Abilitato)
                    {
                        if (nuovaNotizia != null)
                        {
                            _sceltaNotizieList.Remove(nuovaNotizia);
                        }
                    }
                    else
                    {
                        if (nuovaNotizia == null)
                        {
                            // A new source gets Priorita one more than the source count, e.g. 9
                            // with 8 sources, which places it after entries numbered up to that
                            // count when RinumeraNotizie sorts.
                            nuovaNotizia = new SceltaNotiziaEnt
                            {
                                Descrizione = notizia.Key,
                                Url = notizia.Url,
                                IsEnabled = true,
                                Selezionato = false,
                                Priorita = App.NotizieModel.FontiList.Count() + 1,
                                Encoding = "UTF8"
                            };
                            _sceltaNotizieList.Add(nuovaNotizia);
                        }
                        // The snapshot gets a copy, not the same object, so later comparisons can
                        // see changes.
                        var vecchiaNotizia = new SceltaNotiziaEnt
                        {
                            Descrizione = nuovaNotizia.Descrizione,
                            Url = nuovaNotizia.Url,
                            IsEnabled = nuovaNotizia.IsEnabled,
                            Selezionato = nuovaNotizia.Selezionato,
                            Priorita = nuovaNotizia.Priorita,
                            Encoding = nuovaNotizia.Encoding
                        };
                        _sceltaNotizieOldList.Add(vecchiaNotizia);
                    }
                }
            }
            // Saves the reconciled list so added or removed sources persist.
            SalvaSceltaPushNotizie();
        }
        private void InizializzaFonti()
        {
            // Defaults come from the favourite team's source list: enabled sources only, ordered
            // by their priority, preselected where marked as default.
            FontiList listaFonti = new FontiList(Global.SquadraPreferita);
            //Porto le fonti fuori dal JSON nelle scelte


            _sceltaNotizieList = new List<SceltaNotiziaEnt>();
            if (listaFonti != null)
            {
                _sceltaNotizieList =
                    (from news in listaFonti.OrderBy(news => news.Priorita).Where(news => news.Abilitato)
                     select new SceltaNotiziaEnt
                     {
                         Priorita = news.Priorita,
                         Descrizione = news.NomeNews,
                         Url = news.Url,
                         Selezionato = news.Default,
                         IsEnabled = true,
                         Encoding = news.Encoding
                     }).ToList();
                SalvaSceltaPushNotizie();
            }

        }

        /// <summary>
        /// Being async void, callers continue at once and cannot wait for the save to finish.
        /// </summary>
        public async void SalvaSceltaPushNotizie()
        {
            if (!App.MultiTeam)
            {
                await parseService.SalvaDatiInLocale("SceltaPushNotizie2", _sceltaNotizieList);
            }
            else if (Global.SquadraPreferita == null || Global.SquadraPreferita.MultiTeam)
            {
                await parseService.SalvaDatiInLocale("SceltaPushNotizie2", _sceltaNotizieList);
            }
            else
            {
                await parseService.SalvaDatiInLocale($"SceltaPushNotizie2_{Global.SquadraPreferita.Nome}", _sceltaNotizieList);
            }
        }

        public string MaxFontiNewsPushScritta
        {
            get
            {
                // Returns the note with "<maxelem>" replaced by the limit, e.g. 5; with a limit of
                // 0 or less it returns an empty string.
                if (Global.MaxFontiNewsPush > 0)
                {
                    return AppResources.notificanotizie_nota.Replace("<maxelem>", Global.MaxFontiNewsPush.ToString());
                }
                return "";
            }
        }
        public RelayCommand<SceltaNotiziaEnt> PrioritaNotiziaUpCommand { get; private set; }
        private bool CanPrioritaNotiziaUp(SceltaNotiziaEnt fonte)
        {
            // The top item, Priorita 1, cannot move up.
            if (fonte == null || fonte.Priorita == 1)
                return false;
            return true;

        }
        public async void PrioritaNotiziaUp(SceltaNotiziaEnt arg)
        {
            // Relies on Priorita equalling position + 1. For an item with Priorita 3, the item at
            // position 1 goes from 2 to 3 and this item from 3 to 2; RinumeraNotizie then resorts
            // so the two swap places.
            _sceltaNotizieList.ElementAt(arg.Priorita - 2).Priorita = _sceltaNotizieList.ElementAt(arg.Priorita - 2).Priorita + 1;
            _sceltaNotizieList.ElementAt(arg.Priorita - 1).Priorita = _sceltaNotizieList.ElementAt(arg.Priorita - 1).Priorita - 1;
            RinumeraNotizie();
            SalvaSceltaPushNotizie();
            App.NotizieModel.RileggiNotizie = true;
        }
        public RelayCommand<SceltaNotiziaEnt> PrioritaNotiziaDownCommand { get; private set; }
        private bool CanPrioritaNotiziaDown(SceltaNotiziaEnt fonte)
        {
            // The last item cannot move down.
            if (fonte == null || fonte.Priorita == SceltaNotizieList.Count())
                return false;
            return true;
        }
        public async void PrioritaNotiziaDown(SceltaNotiziaEnt arg)
        {
            // Mirror of moving up: for Priorita 2, the item at position 2 goes from 3 to 2 and
            // this one from 2 to 3, then renumbering swaps them.
            _sceltaNotizieList.ElementAt(arg.Priorita).Priorita = _sceltaNotizieList.ElementAt(arg.Priorita).Priorita - 1;
            _sceltaNotizieList.ElementAt(arg.Priorita - 1).Priorita = _sceltaNotizieList.ElementAt(arg.Priorita - 1).Priorita + 1;
            RinumeraNotizie();
            SalvaSceltaPushNotizie();
            App.NotizieModel.RileggiNotizie = true;
        }

        public AsyncCommand UndoSceltaNotizieCommand { get; private set; }

        private bool CanUndoSceltaNotizie()
        {
            return true;
        }
        private async Task UndoSceltaNotizie()
        {
            // Sources are reset to the team defaults only when the dialog is confirmed.
            if (await App.MainModel.View.DisplayAlert(AppResources.appname.Replace("<team>", App.SquadraApp), AppResources.undosceltanotizie, AppResources.si, "No"))
            {
                InizializzaFonti();
                // Clearing this flag makes later loads skip the saved list and rebuild defaults.
                CrossSettings.Current.AddOrUpdateValue("NotizieModificate", false);
                // Defaults keep the source list's order but are renumbered from 1, e.g. priorities
                // 2, 5, 7 become 1, 2, 3.
                int newPriorita = 0;
                foreach (var notizia in _sceltaNotizieList)
                {
                    newPriorita++;
                    notizia.Priorita = newPriorita;
                }
                SalvaSceltaPushNotizie();

                SceltaNotizieList = SceltaNotizieList.ToList();

                // The snapshot is reset to the defaults, so an undo alone counts as no change.
                _sceltaNotizieOldList = _sceltaNotizieList.Select(n => new SceltaNotiziaEnt { Descrizione = n.Descrizione, Url = n.Url, IsEnabled = n.IsEnabled, Selezionato = n.Selezionato, Priorita = n.Priorita, Encoding = n.Encoding }).ToList();
                App.NotizieModel.RileggiNotizie = true;
            }
        }

        private void RinumeraNotizie()
        {
            // Stable sort by priority, then positions numbered from 1; e.g. priorities 1, 3, 2
            // after a move become 1, 2, 3 in the new order.
            _sceltaNotizieList = _sceltaNotizieList.OrderBy(o => o.Priorita).ToList();
            for (int i = 0; i < _sceltaNotizieList.Count(); i++)
            {
                _sceltaNotizieList.ElementAt(i).Priorita = i + 1;
            }

            SceltaNotizieList = SceltaNotizieList.ToList();
        }
        public bool VerificaSeNotizieModificate()
        {
            // Compares position by position with the snapshot on name, priority and selection,
            // returning true at the first difference. A current list longer than the snapshot
            // returns true at the first missing snapshot item; positions present only in the
            // snapshot are not checked.
            for (var i = 0; i < _sceltaNotizieList.Count; i++)
            {
                var nuova = _sceltaNotizieList.ElementAt(i);
                var vecchia = _sceltaNotizieOldList.ElementAtOrDefault(i);
                if (nuova==null || vecchia==null)
                {
                    return true;
                }
                if (
                    nuova.Descrizione != vecchia.Descrizione
                    || nuova.Priorita != vecchia.Priorita
                    || nuova.Selezionato != vecchia.Selezionato
                    )
                {
                    return true;
                }
            }
            return false;
        }
    }
}
