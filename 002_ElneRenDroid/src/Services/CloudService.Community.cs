/*
 * Reads and writes the community data (posts, comments, notifications, user events, polls, news
 * reactions) as rows of Parse classes through the class's shared helpers such as Query, Crea,
 * Aggiorna, Salva, Conta, LeggiRighe and Chiamata. Entities go out through Campi, which drops
 * Allegati and ProfiloEnt and null values. They come back through A<T> and the Crea* builders,
 * which rebuild those dropped or derived fields. Posts and comments are numbered by reading the
 * highest stored number and adding one. Most user actions end with EventoUtente, whose failure is
 * swallowed.
 */
using ElneRen.Entities;
using ElneRen.Services;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace ElneRen.Droid.Services
{
    /// <summary>
    /// Community part of the cloud service: posts, comments, news likes, polls, notifications and
    /// user events. A notification is addressed to the installation of the user it concerns
    /// (field Destinatario); a deleted notification or user event is kept with IsEnabled=false.
    /// </summary>
    public partial class CloudService
    {
        /// <summary>
        /// Fixed class names. Posts, comments and the online-user count instead take theirs through
        /// Tabella, with these CM_ names as the second argument.
        /// </summary>
        const string ClasseNotifiche = "CM_Notifiche", ClasseSondaggi = "CM_Sondaggi", ClasseVotiSondaggi = "CM_VotiSondaggi",
            ClasseEventiUser = "CM_EventiUser", ClasseLikeNotizie = "CM_LikeNotizie", ClasseLikeUser = "CM_LikeUser", ClasseSegnalazioni = "CM_Segnalazioni";

        /// <summary>
        /// A property, not a constant, so Tabella is called again on each use.
        /// </summary>
        static string ClassePost => Tabella("Post", "CM_Post");
        static string ClasseCommenti => Tabella("Commenti", "CM_Comments");

        /// <summary>Entities as Parse fields, without the attachments' images and the nested profile.</summary>
        static readonly JsonSerializer serializzatoreCampi = JsonSerializer.Create(new JsonSerializerSettings
        {
            NullValueHandling = NullValueHandling.Ignore,
            ContractResolver = new SenzaOggettiAnnidati()
        });

        /// <summary>
        /// Applies to every type the serializer meets. InserisciPost writes Allegati itself as
        /// plain links, and CreaPost and CreaCommento rebuild ProfiloEnt from the flat user fields.
        /// </summary>
        class SenzaOggettiAnnidati : DefaultContractResolver
        {
            protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
            {
                // The match is on the JSON name, so a property renamed by an attribute would no
                // longer be left out.
                return base.CreateProperties(type, memberSerialization).Where(p => p.PropertyName != "Allegati" && p.PropertyName != "ProfiloEnt").ToList();
            }
        }

        /// <summary>
        /// Null properties are skipped, so an Aggiorna with these fields never sets a stored field
        /// back to null.
        /// </summary>
        static JObject Campi(object entita) => PerParse(JObject.FromObject(entita, serializzatoreCampi));

        /// <summary>
        /// The date is wrapped in an anonymous object so that PerParse converts it exactly as it
        /// converts an entity's date fields; only the converted value under "d" is returned.
        /// </summary>
        static JToken DataParse(DateTime data) => PerParse(new { d = data })["d"];

        /// <summary>A user event of this device, as the profile page lists it; a failure leaves the main action done.</summary>
        async Task EventoUtente(string tipoEvento, string data1, string data2, string refUser = null, string refInstallationId = null, List<string> allegati = null)
        {
            // Any exception from storing the event is swallowed, so the post, comment or vote
            // already written still counts as done.
            try
            {
                // The time is the device's local DateTime.Now, every event starts as public, and a
                // null allegati becomes an empty list.
                await InserisciEventoUser(new UserEvent
                {
                    TipoEvento = tipoEvento, Data1 = data1, Data2 = data2, Ref_User = refUser, Ref_InstallationId = refInstallationId,
                    InstallationId = InstallationId, UserName = Impostazioni.UserName, Avatar = Impostazioni.AvatarLink,
                    DataOraEvento = DateTime.Now, Visibilita = "public", Allegati = allegati ?? new List<string>()
                });
            }
            catch (Exception) { }
        }

        #region Post
        /// <summary>
        /// Uploads the post's images, raising OnImmagineSalvata with the share done, then stores the post.
        /// A new topic takes the next thread number; a reply keeps its thread's. Returns the thread id,
        /// "" when the post is not saved.
        /// </summary>
        public async Task<string> InserisciPost(PostItem post)
        {
            // Any failure, whether in the upload, the numbering or the store, ends in "". Images
            // uploaded before the failure still keep their ImmagineLink on the attachments.
            try
            {
                // Only attachments that carry an image stream are uploaded and end up in the
                // stored Allegati. A null Allegati gives an empty list and no progress event.
                var immagini = post.Allegati?.Where(a => a.ImmagineStream != null).ToList() ?? new List<Allegato>();
                var link = new List<string>();
                foreach (var allegato in immagini)
                {
                    var contenuto = new ByteArrayContent(allegato.ImmagineStream.ToArray());
                    contenuto.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("image/png");
                    // ToArray copies the whole MemoryStream, whatever its Position. The "url" of
                    // the file response becomes the attachment's link.
                    allegato.ImmagineLink = (string)(await Chiamata(HttpMethod.Post, "/files/post.png", contenuto))["url"];
                    link.Add(allegato.ImmagineLink);
                    // With 3 images the share goes 33.3, 66.7, 100.
                    OnImmagineSalvata?.Invoke(this, new ImmagineSalvataEventArgs(this, 100.0 * link.Count / immagini.Count));
                }

                var dati = Campi(post);
                // Campi dropped the Allegati objects, so the stored field is the list of uploaded
                // links.
                dati["Allegati"] = new JArray(link);
                dati["AllegatiPresenti"] = link.Count > 0;
                dati["TestoPresente"] = !string.IsNullOrEmpty(post.Text);
                // A post without an author installation or avatar takes this device's.
                if (string.IsNullOrEmpty(post.InstallationId)) dati["InstallationId"] = InstallationId;
                if (string.IsNullOrEmpty(post.Avatar)) dati["Avatar"] = Impostazioni.AvatarLink;
                if (!post.IsReply)
                {
                    // The topic with the highest Numero, read by asking for one row sorted
                    // descending. For example, 41 gives the new topic Numero 42 and PostId "42";
                    // with no topics yet it is 1.
                    var ultimo = (await Query(ClassePost, new { IsReply = false }, 1, 0, "-Numero")).FirstOrDefault();
                    int numero = ((int?)ultimo?["Numero"] ?? 0) + 1;
                    dati["Numero"] = numero;
                    dati["PostId"] = numero.ToString();
                }
                // A reply keeps the PostId it carries. If that is null, Campi left it out and
                // postId is null.
                string postId = (string)dati["PostId"];
                await Crea(ClassePost, dati);
                // The reply's target user and installation are passed only for replies. Data2 of
                // the event is the thread id.
                await EventoUtente(post.IsReply ? "replypublictextpost" : "newpublictextpost", post.Text, postId,
                    post.IsReply ? post.ReplyUser : null, post.IsReply ? post.ReplyInstallationIdUser : null, link);
                return postId;
            }
            catch (Exception)
            {
                // "" tells the caller the post was not saved.
                return "";
            }
        }

        /// <summary>
        /// Rebuilds a post from a stored row. Allegati is removed from the row, which is changed in
        /// place, before A&lt;PostItem&gt;, because it is stored as strings while the entity holds
        /// Allegato objects.
        /// </summary>
        static PostItem CreaPost(JToken riga)
        {
            var link = (riga["Allegati"] as JArray)?.Select(l => (string)l).ToList() ?? new List<string>();
            ((JObject)riga).Remove("Allegati");
            var post = A<PostItem>(riga);
            // Each attachment's Id is its position in the stored list, from 0.
            post.Allegati = new ObservableCollection<Allegato>(link.Select((l, i) => new Allegato { Id = i, ImmagineLink = l }));
            post.AllegatiPresenti = link.Count > 0;
            post.TestoPresente = !string.IsNullOrEmpty(post.Text);
            // ProfiloEnt was never stored, so it is rebuilt from the post's own user fields.
            post.ProfiloEnt = new ProfiloEnt { UserName = post.UserName, InstallationId = post.InstallationId, DeviceId = post.DeviceId, Avatar = post.Avatar };
            return post;
        }

        /// <summary>One page of threads (their first posts), newest first; welcomePost false leaves out the welcome posts.</summary>
        public async Task<List<PostItem>> ElencoPost(int fromPost, int maxReturnRows, List<PostItem> postList, bool welcomePost, bool init)
        {
            var where = new JObject { ["IsReply"] = false, ["IsEnabled"] = true };
            // $ne true also keeps rows that have no FromWelcome field at all.
            if (!welcomePost) where["FromWelcome"] = new JObject { ["$ne"] = true };
            // The key holds offset, size and flag, so each page is kept apart. fromPost sits where
            // GetListSondaggi passes numMaxSondaggi * pageNumber, a count of rows to skip.
            var righe = await LeggiRighe($"post_{fromPost}_{maxReturnRows}_{welcomePost}", init, ClassePost, where, maxReturnRows, "-Numero", fromPost);
            // A null result returns the caller's list unchanged. Otherwise rows are appended to
            // that same list, which is also the return value.
            if (righe == null) return postList;
            int i = 0;
            foreach (var riga in righe)
            {
                postList.Add(CreaPost(riga));
                // i runs from 1 to righe.Count, so the last call reports the whole page.
                Progresso(++i, righe.Count, "post");
            }
            return postList;
        }

        /// <summary>A thread: its first post, then the replies newest first, numbered by Progr.</summary>
        public async Task<List<PostItem>> ElencoSingoloPost(string postId)
        {
            // No row limit, so the whole thread is read. OrderBy(IsReply) puts false first, so the
            // opening post comes before the replies.
            var lista = (await Query(ClassePost, new { PostId = postId, IsEnabled = true })).Select(CreaPost)
                .OrderBy(p => p.IsReply).ThenByDescending(p => p.DataOraIns).ToList();
            // The opening post gets Progr 0 and the replies 1 to n.
            for (int i = 0; i < lista.Count; i++) lista[i].Progr = i;
            return lista;
        }

        /// <summary>Records the report and marks the post with Warning.</summary>
        public async Task SegnalaPost(PostItem postId)
        {
            // The parameter is a whole post, and its ObjectId is what gets reported. If this write
            // throws, the Warning update below is not made.
            await Crea(ClasseSegnalazioni, new { Tipo = "post", Ref_ObjectId = postId.ObjectId, Impostazioni.UserName, InstallationId });
            await Aggiorna(ClassePost, postId.ObjectId, new { Warning = true });
        }

        public async Task<int> ContaUserOnline()
        {
            // Counts the rows of the users class whose Status is "online".
            return await Conta(Tabella("NomeUtente", "CM_users2"), new { Status = "online" });
        }
        #endregion

        #region Commenti
        /// <summary>A news item's comments are found by source and item (DataId), a match's by its id.</summary>
        static JObject DoveCommenti(string id, string tipoCommento, string fonte, string dataId)
        {
            // Any type other than "news" is looked up by MatchId.
            return tipoCommento == "news"
                ? new JObject { ["TipoCommento"] = tipoCommento, ["FonteId"] = fonte, ["DataId"] = dataId }
                : new JObject { ["TipoCommento"] = tipoCommento, ["MatchId"] = id };
        }

        static Commento CreaCommento(JToken riga)
        {
            var c = A<Commento>(riga);
            c.ProfiloEnt = new ProfiloEnt { UserName = c.User, InstallationId = c.InstallationId, DeviceId = c.DeviceId, Avatar = c.Avatar };
            return c;
        }

        /// <summary>Newest comment first, each followed by its replies (they carry its Id) in time order.</summary>
        public async Task<List<Commento>> GetListaCommenti(string id, string tipoCommento, string fonte, string dataId, bool init)
        {
            // Uri.EscapeDataString makes the source and item usable in the key whatever characters
            // they contain; a space becomes %20, for example.
            string chiave = Uri.EscapeDataString($"commenti_{tipoCommento}_" + (tipoCommento == "news" ? fonte + "_" + dataId : id));
            var righe = await LeggiRighe(chiave, init, ClasseCommenti, DoveCommenti(id, tipoCommento, fonte, dataId));
            // Id descending groups each comment with its replies, which share its Id. Id_Reply
            // ascending then puts the parent, whose empty value sorts first, ahead of them. For
            // example, comments 5 and 4 and a reply to 5 give 5, reply to 5, 4. A null result
            // stays null.
            return righe?.Select(CreaCommento).OrderByDescending(c => c.Id).ThenBy(c => c.Id_Reply).ThenBy(c => c.DataOra).ToList();
        }

        /// <summary>A new comment takes the next number on its item; a reply (Id_Reply set) takes its parent's. Returns that number.</summary>
        public async Task<int> InserisciCommento(Commento commento)
        {
            // A null, empty or non-numeric Id_Reply parses to 0, so that comment is numbered as a
            // new one.
            int.TryParse(commento.Id_Reply, out int padre);
            int id = padre;
            if (padre == 0)
            {
                // The highest Id among this item's comments plus one, so 7 gives 8. Replies reuse
                // their parent's Id, so they never raise it.
                var ultimo = (await Query(ClasseCommenti, DoveCommenti(commento.MatchId, commento.TipoCommento, commento.FonteId, commento.DataId), 1, 0, "-Id")).FirstOrDefault();
                id = ((int?)ultimo?["Id"] ?? 0) + 1;
            }
            var dati = Campi(commento);
            dati["Id"] = id;
            // The stored IsReply follows Id_Reply, replacing whatever flag the entity carried.
            dati["IsReply"] = padre != 0;
            commento.ObjectId = await Crea(ClasseCommenti, dati);
            // Data2 is the news item id or the match. The reply target fields are passed as they
            // are for both kinds of comment.
            await EventoUtente(padre != 0 ? "replypublictextcomment" : "newpublictextcomment", commento.TestoCommento,
                commento.TipoCommento == "news" ? commento.DataId : commento.Match, commento.User_Reply, commento.User_InstallationIdReply);
            return id;
        }

        /// <summary>Records the report and marks the comment as reported.</summary>
        public async Task SegnalaCommento(Commento commento)
        {
            // Same two steps as SegnalaPost, with the Segnalato flag.
            await Crea(ClasseSegnalazioni, new { Tipo = "commento", Ref_ObjectId = commento.ObjectId, Impostazioni.UserName, InstallationId });
            await Aggiorna(ClasseCommenti, commento.ObjectId, new { Segnalato = true });
        }
        #endregion

        #region Notifiche
        /// <summary>
        /// Builds the notification from this user's name and the given avatar. Destinatario and
        /// IsEnabled are set on top of the entity's fields, so a new notification always starts
        /// enabled. The result is true unless an exception is thrown.
        /// </summary>
        async Task<bool> AggiungiNotifica(string destinatario, string categoria, string tipoEvento, string refId, string data1, string data2, string avatarLink)
        {
            var dati = Campi(new NotificheEnt
            {
                Category = categoria, TipoEvento = tipoEvento, Ref_Id = refId, Data1 = data1, Data2 = data2,
                OriginalUser = Impostazioni.UserName, Avatar = avatarLink, DataOraEvento = DateTime.Now
            });
            dati["Destinatario"] = destinatario;
            dati["IsEnabled"] = true;
            await Crea(ClasseNotifiche, dati);
            return true;
        }

        /// <summary>Tells the author of postItem that this user replied in the thread (Data1: the thread id).</summary>
        public Task<bool> AddPostNotify(PostItem postItem, string avatarLink)
        {
            // Ref_Id is the post's row id, Data1 the thread number, and Data2 empty.
            return AggiungiNotifica(postItem.InstallationId, "post", "reply", postItem.ObjectId, postItem.PostId, "", avatarLink);
        }

        /// <summary>
        /// Tells the author of commento about a new comment on the same item, or a reply to it.
        /// News: Data1 source, Data2 item; match: Data1 the match, Data2 its id.
        /// </summary>
        public Task<bool> AddCommentNotify(Commento commento, string avatarLink)
        {
            bool news = commento.TipoCommento == "news";
            // Ref_Id is the comment's number as a string, which replies share with their parent.
            return AggiungiNotifica(commento.InstallationId, commento.TipoCommento, commento.IsReply ? "reply" : "comment", commento.Id.ToString(),
                news ? commento.FonteId : commento.Match, news ? commento.DataId : commento.MatchId, avatarLink);
        }

        public async Task<bool> AggiornaNotifica(NotificheEnt notificaEnt, bool visualizzata, bool init)
        {
            // Aperta is set to true whatever visualizzata is.
            await Aggiorna(ClasseNotifiche, notificaEnt.ObjectId, new { Visualizzata = visualizzata, Aperta = true });
            return true;
        }

        public async Task<bool> DisabilitaNotifiche(List<NotificheEnt> notificheList, bool init)
        {
            // One update per notification, in order. An exception stops the loop, and the earlier
            // notifications stay disabled.
            foreach (var n in notificheList)
                await Aggiorna(ClasseNotifiche, n.ObjectId, new { IsEnabled = false });
            return true;
        }

        /// <summary>
        /// The filter shared by the count and the list: this installation's notifications that are
        /// still enabled.
        /// </summary>
        JObject MieNotifiche() => new JObject { ["Destinatario"] = InstallationId, ["IsEnabled"] = true };

        public async Task<int> ContaNotifiche(bool init)
        {
            var where = MieNotifiche();
            where["Visualizzata"] = new JObject { ["$ne"] = true };
            return await Conta(ClasseNotifiche, where);
        }

        public async Task<IList<NotificheEnt>> GetListNotifiche(bool init)
        {
            // At most 100 notifications, newest first, all kept under one fixed key.
            return await LeggiLista<NotificheEnt>("notifiche", init, ClasseNotifiche, MieNotifiche(), 100, "-DataOraEvento");
        }
        #endregion

        #region Eventi utente
        /// <summary>
        /// One page of a user's events still enabled, newest first; another user's profile shows only
        /// the public ones. True when the page is full, so more may follow.
        /// </summary>
        public async Task<bool> ElencoEventiUser(string deviceId, string tipoEvento, int fromProgr, List<UserEvent> eventiUserList, int numeroMaxEventi, bool init)
        {
            // deviceId is matched against the events' InstallationId field.
            var where = new JObject { ["InstallationId"] = deviceId, ["IsEnabled"] = true };
            if (!string.IsNullOrEmpty(tipoEvento)) where["TipoEvento"] = tipoEvento;
            // On this installation's own profile the private events show too. $ne also keeps
            // events that have no Visibilita.
            if (deviceId != InstallationId) where["Visibilita"] = new JObject { ["$ne"] = "private" };
            var righe = await LeggiRighe($"eventiuser_{deviceId}_{tipoEvento}_{fromProgr}", init, ClasseEventiUser, where, numeroMaxEventi, "-DataOraEvento", fromProgr);
            if (righe == null) return false;
            int i = 0;
            foreach (var riga in righe)
            {
                eventiUserList.Add(A<UserEvent>(riga));
                Progresso(++i, righe.Count, "eventiuser");
            }
            // With 20 asked and 20 returned this is true, and with 13 it is false. An exactly full
            // last page gives true, and the next call then returns no rows.
            return righe.Count == numeroMaxEventi;
        }

        public async Task<bool> UpdateVisibilityEventoUser(UserEvent eventoUser, string newVisibility)
        {
            await Aggiorna(ClasseEventiUser, eventoUser.ObjectId, new { Visibilita = newVisibility });
            return true;
        }

        /// <summary>Disables the event, as the profile page does, so the pages keep their offsets.</summary>
        public async Task<bool> DeleteEventoUser(UserEvent eventoUser)
        {
            await Aggiorna(ClasseEventiUser, eventoUser.ObjectId, new { IsEnabled = false });
            return true;
        }
        #endregion

        #region Sondaggi
        /// <summary>The poll with each answer's Index and share of the votes; past its ValidoA it is closed.</summary>
        static SondaggioEnt CreaSondaggio(JToken riga)
        {
            var s = A<SondaggioEnt>(riga);
            // Polls without their own Id fall back to the row id, which is also what TuoiVoti and
            // the vote lookups match on.
            s.Id = s.Id ?? s.ObjectId;
            // ValidoA equal to DateTime.MinValue means no end date was set. The stored flag is
            // kept, and a passed end date, compared with the local time, also closes the poll.
            s.SondaggioChiuso = s.SondaggioChiuso || (s.ValidoA != DateTime.MinValue && s.ValidoA < DateTime.Now);
            s.RisposteList = s.RisposteList ?? new ObservableCollection<SondaggioEnt.RisposteEnt>();
            int totale = s.RisposteList.Sum(r => r.NumeroVoti);
            for (int i = 0; i < s.RisposteList.Count; i++)
            {
                s.RisposteList[i].Index = i;
                // Votes 3, 1 and 0 give 75, 25 and 0. With no votes every answer gets 0, avoiding
                // a division by zero.
                s.RisposteList[i].Percentuale = totale == 0 ? 0 : 100.0 * s.RisposteList[i].NumeroVoti / totale;
            }
            return s;
        }

        /// <summary>Sets TuoVoto/TuoVotoIndex from this device's stored votes.</summary>
        async Task TuoiVoti(IList<SondaggioEnt> sondaggi)
        {
            // An empty list makes no query.
            if (sondaggi.Count == 0) return;
            // One query for all the polls, using $in on their ids.
            var voti = await Query(ClasseVotiSondaggi, new JObject
            {
                ["InstallationId"] = InstallationId,
                ["IdSondaggio"] = new JObject { ["$in"] = new JArray(sondaggi.Select(s => s.Id)) }
            });
            foreach (var s in sondaggi)
            {
                var voto = voti.FirstOrDefault(v => (string)v["IdSondaggio"] == s.Id);
                // A missing vote or IndexRisposta gives -1. Such an index, or one outside the
                // answers, leaves TuoVoto unset.
                int indice = (int?)voto?["IndexRisposta"] ?? -1;
                if (indice < 0 || indice >= s.RisposteList.Count) continue;
                s.TuoVotoIndex = indice;
                s.TuoVoto = s.RisposteList[indice].Testo;
            }
        }

        public Task<IList<SondaggioEnt>> GetListSondaggi(bool noSondaggiChiusi, int pageNumber, bool init)
        {
            // Pages of 10 polls.
            return GetListSondaggi(noSondaggiChiusi, 10, pageNumber, init);
        }

        /// <summary>Page pageNumber (from 0) of numMaxSondaggi enabled polls, newest first.</summary>
        public async Task<IList<SondaggioEnt>> GetListSondaggi(bool noSondaggiChiusi, int numMaxSondaggi, int pageNumber, bool init)
        {
            var where = new JObject { ["Abilitato"] = true };
            if (noSondaggiChiusi)
            {
                where["SondaggioChiuso"] = new JObject { ["$ne"] = true };
                where["ValidoA"] = new JObject { ["$gte"] = DataParse(DateTime.Now) };
            }
            // The skip is the page size times the page number, so page 2 of 10 skips 20 rows.
            var righe = await LeggiRighe($"sondaggi_{noSondaggiChiusi}_{numMaxSondaggi}_{pageNumber}", init, ClasseSondaggi, where, numMaxSondaggi, "-ValidoDa", numMaxSondaggi * pageNumber);
            if (righe == null) return null;
            var sondaggi = new List<SondaggioEnt>();
            foreach (var riga in righe)
            {
                sondaggi.Add(CreaSondaggio(riga));
                Progresso(sondaggi.Count, righe.Count, "sondaggi");
            }
            // This device's votes are looked up only when init is false.
            if (!init) await TuoiVoti(sondaggi);
            return sondaggi;
        }

        public async Task<SondaggioEnt> GetSondaggio(string idSondaggio, bool init)
        {
            // Looked up by the poll's Id field, one row at most, under a key per poll.
            var riga = (await LeggiRighe("sondaggio_" + idSondaggio, init, ClasseSondaggi, new { Id = idSondaggio }, 1))?.FirstOrDefault();
            if (riga == null) return null;
            var sondaggio = CreaSondaggio(riga);
            Progresso(1, 1, "sondaggio");
            if (!init) await TuoiVoti(new[] { sondaggio });
            return sondaggio;
        }

        async Task<bool> CambiaVoto(SondaggioEnt sondaggioEnt, int indexRisposta, int delta)
        {
            // Reads the stored row again so the count changes start from the stored values, not
            // the caller's copy. The whole RisposteList array is then written back.
            var riga = (await Query(ClasseSondaggi, new { sondaggioEnt.Id }, 1)).FirstOrDefault();
            var risposte = riga?["RisposteList"] as JArray;
            if (risposte == null || indexRisposta < 0 || indexRisposta >= risposte.Count) return false;
            // A missing count counts as 0, and a count never drops below 0, so removing a vote
            // from 0 leaves 0.
            risposte[indexRisposta]["NumeroVoti"] = Math.Max(0, ((int?)risposte[indexRisposta]["NumeroVoti"] ?? 0) + delta);
            // objectId is the row id Parse gives each row.
            await Aggiorna(ClasseSondaggi, (string)riga["objectId"], new JObject { ["RisposteList"] = risposte });
            return true;
        }

        public Task<bool> InviaVotoSondaggio(SondaggioEnt sondaggioEnt, int indexRisposta)
        {
            return CambiaVoto(sondaggioEnt, indexRisposta, 1);
        }

        public Task<bool> RimuoviVotoSondaggio(SondaggioEnt sondaggioEnt, int indexRisposta)
        {
            return CambiaVoto(sondaggioEnt, indexRisposta, -1);
        }

        /// <summary>This device's answer to the poll, one per device.</summary>
        public async Task<bool> InserisciVotoUserSondaggio(SondaggioEnt sondaggioEnt, int indexRisposta)
        {
            var dove = new { IdSondaggio = sondaggioEnt.Id, InstallationId };
            // Counting before the save tells whether this device had already answered, which picks
            // the event type.
            bool cambio = await Conta(ClasseVotiSondaggi, dove) > 0;
            await Salva(ClasseVotiSondaggi, dove, new { IndexRisposta = indexRisposta, Impostazioni.UserName });
            // An index outside the answers gives a null answer text in the event.
            await EventoUtente(cambio ? "changeresponsepoll" : "newresponsepoll", sondaggioEnt.RisposteList?.ElementAtOrDefault(indexRisposta)?.Testo, sondaggioEnt.Testo);
            return true;
        }
        #endregion

        #region Like notizie
        /// <summary>The items of a source published between dataDa and dataA, by date.</summary>
        static JObject PeriodoFonte(string fonte, string campoData, DateTime dataDa, DateTime dataA)
        {
            // Both ends of the period are inclusive.
            return new JObject { [campoData] = new JObject { ["$gte"] = DataParse(dataDa), ["$lte"] = DataParse(dataA) }, ["Fonte"] = fonte };
        }

        /// <summary>The reaction counters of the source's news items. An item's Data is its UTC publication time, as the news page's buttons carry it.</summary>
        public async Task<IList<LikeEnt>> GetLikeNotizie(string fonte, DateTime dataDa, DateTime dataA, bool init)
        {
            // The key holds only the source, not the period.
            return await LeggiLista<LikeEnt>(Uri.EscapeDataString("like_" + fonte), init, ClasseLikeNotizie, PeriodoFonte(fonte, "Data", dataDa, dataA));
        }

        /// <summary>The comments written on the source's news items in the period, oldest first, as the news page shows them.</summary>
        public async Task<IList<LikeEnt>> GetCommentiNotizie(string fonte, DateTime dataDa, DateTime dataA, bool init)
        {
            // Comments carry their date in DataOra and their source in FonteId, so the filter is
            // rebuilt on those fields.
            var where = PeriodoFonte(fonte, "DataOra", dataDa, dataA);
            where.Remove("Fonte");
            where["FonteId"] = fonte;
            where["TipoCommento"] = "news";
            // Up to 1000 comments, oldest first.
            var righe = await LeggiRighe(Uri.EscapeDataString("commentinotizie_" + fonte), init, ClasseCommenti, where, 1000, "DataOra");
            var commenti = righe?.Select(CreaCommento).ToList();
            // Each comment becomes one entry keyed by its item, so an item with three comments
            // appears three times. Each of those entries has NumCommenti 3, counted within this
            // result only.
            return commenti?.Select(c => new LikeEnt
            {
                Tipo = "news", Fonte = c.FonteId, DataId = c.DataId, Key = c.DataId, Data = c.DataOra, ObjectId = c.ObjectId,
                Commento = c.TestoCommento, IsReply = c.IsReply, UserNameCommento = c.User, AvatarCommento = c.Avatar, CommentoId = c.Id,
                InstallationIdUserCommento = c.InstallationId, UserName = Impostazioni.UserName, Avatar = Impostazioni.AvatarLink,
                NumCommenti = commenti.Count(a => a.DataId == c.DataId)
            }).ToList();
        }

        /// <summary>Stores the news item's counters as the caller has just updated them; the item is its source and date.</summary>
        public async Task<bool> AggiornaLikeNotizia(LikeEnt likeEnt, string tipoLike, bool aggiungiLike)
        {
            // A date of unspecified kind is marked as UTC, so its value is kept as it is and not
            // shifted as a local time.
            if (likeEnt.Data.Kind == DateTimeKind.Unspecified) likeEnt.Data = DateTime.SpecifyKind(likeEnt.Data, DateTimeKind.Utc);
            var dati = Campi(likeEnt);
            dati["UltimoTipoLike"] = tipoLike;
            // A known row is updated in place. Otherwise Salva matches on source and date, and the
            // row id it returns is kept on likeEnt for the next call.
            if (!string.IsNullOrEmpty(likeEnt.ObjectId))
                await Aggiorna(ClasseLikeNotizie, likeEnt.ObjectId, dati);
            else
                likeEnt.ObjectId = await Salva(ClasseLikeNotizie, new JObject { ["Fonte"] = likeEnt.Fonte, ["Data"] = DataParse(likeEnt.Data) }, dati);
            return true;
        }

        /// <summary>This user's reaction: "new" stores it (its ObjectId goes back to tipoLike), "modify" changes it, "remove" deletes it.</summary>
        public async Task<bool> AggiornaLikeUser(LikeEnt likeEnt, YourLikeEnt tipoLike, string tipoAzione)
        {
            // Any other tipoAzione changes nothing and still returns true.
            switch (tipoAzione)
            {
                case "new":
                    var dati = Campi(tipoLike);
                    dati["UserName"] = Impostazioni.UserName;
                    dati["InstallationId"] = InstallationId;
                    // The new row id is kept on tipoLike so that a later "modify" or "remove" can
                    // reach the row.
                    tipoLike.ObjectId = await Crea(ClasseLikeUser, dati);
                    break;
                case "modify":
                    await Aggiorna(ClasseLikeUser, tipoLike.ObjectId, new { tipoLike.TipoLike });
                    break;
                case "remove":
                    // The reaction row is deleted outright, unlike notifications and user events,
                    // which are only disabled.
                    await Chiamata(HttpMethod.Delete, $"/classes/{ClasseLikeUser}/{tipoLike.ObjectId}");
                    break;
            }
            return true;
        }
        #endregion
    }
}
