/*
 * Turns an XML feed of matches into a date-ordered list of upcoming fixtures. Load empties the
 * list and parses the text. It keeps Match elements that have a League, are dated now or later,
 * and whose Time markup does not say finished, cancelled, postponed or abandoned. Each kept match
 * is mapped to a NextMatchEnt and appended. Crests come from the shared Global.SquadreList, so a
 * crest is found only if that collection already holds a team with a matching name.
 */
using ElneRen.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Xml.Linq;

namespace ElneRen.Entities
{
    public class NextMatchesList : List<NextMatchEnt>
    {
        public void Load(string data)
        {
            // Clearing first makes each call replace the contents rather than append, and the old
            // matches are gone even if the new data fails to parse.
            Clear();
            TextReader tr;
            tr = new StringReader(data);
            try
            {

                // Sorting uses the raw Date element, and the date filter compares that unadjusted
                // value with the local clock. The Time test searches the element's ToString
                // output, which includes its tags, lower-cased. For example, <Time>Finished</Time>
                // becomes "<time>finished</time>" and the match is dropped. A match with no Date
                // element makes the cast throw.
                IEnumerable<NextMatchEnt> matchList = from a in XDocument.Load(tr).Descendants("Match").OrderBy(a => (DateTime)a.Element("Date"))
                                                      where
                                                          a != null && a.Element("League") != null &&
                                                          ((DateTime)a.Element("Date")).CompareTo(DateTime.Now) >= 0 &&
                                                          (a.Element("Time") == null || (a.Element("Time").ToString().ToLower().IndexOf("finished") == -1 && a.Element("Time").ToString().ToLower().IndexOf("cancelled") == -1 && a.Element("Time").ToString().ToLower().IndexOf("postponed") == -1 && a.Element("Time").ToString().ToLower().IndexOf("abandoned") == -1))
                                                      select new NextMatchEnt()
                                                      {
                                                          // Missing optional elements fall back to 0 or "".
                                                          // Ora adds Global.OreSolariAggiunte hours only when
                                                          // the date falls in daylight saving time under local
                                                          // rules. DettaglioMatch formats the unadjusted Date
                                                          // with the current culture, so the two can differ by
                                                          // those hours. Crest lookup compares team names
                                                          // ignoring case and yields null when no team
                                                          // matches.
                                                          Data = (DateTime)a.Element("Date"),
                                                          MatchId = a.Element("Id") == null ? 0 : (int)a.Element("Id"),
                                                          Ora = ((DateTime)a.Element("Date")).IsDaylightSavingTime() ? ((DateTime)a.Element("Date")).AddHours(ElneRen.Common.Global.OreSolariAggiunte) : (DateTime)a.Element("Date"),
                                                          Time = a.Element("Time") == null ? "" : a.Element("Time").Value,
                                                          HomeGoals = a.Element("HomeGoals") == null ? 0 : (int)a.Element("HomeGoals"),
                                                          AwayGoals = a.Element("AwayGoals") == null ? 0 : (int)a.Element("AwayGoals"),
                                                          League = a.Element("League") == null ? "" : a.Element("League").Value,
                                                          Round = a.Element("Round") == null ? "" : a.Element("Round").Value,
                                                          HomeTeam = a.Element("HomeTeam") == null ? "" : a.Element("HomeTeam").Value,
                                                          AwayTeam = a.Element("AwayTeam") == null ? "" : a.Element("AwayTeam").Value,
                                                          HomeTeamId = a.Element("HomeTeam_Id") == null ? "" : a.Element("HomeTeam_Id").Value,
                                                          AwayTeamId = a.Element("AwayTeam_Id") == null ? "" : a.Element("AwayTeam_Id").Value,
                                                          Location = a.Element("Location") == null ? "" : a.Element("Location").Value,
                                                          DettaglioMatch = ((DateTime)a.Element("Date")).ToString("d MMM HH:mm"),
                                                          HomeStemma = Global.SquadreList.Where(squadra => a.Element("HomeTeam") != null && squadra.Value.Nome.ToLower() == a.Element("HomeTeam").Value.ToLower()).Select(squadra => squadra.Value.Stemma).FirstOrDefault(),
                                                          AwayStemma = Global.SquadreList.Where(squadra => a.Element("AwayTeam") != null && squadra.Value.Nome.ToLower() == a.Element("AwayTeam").Value.ToLower()).Select(squadra => squadra.Value.Stemma).FirstOrDefault(),
                                                          Intestazione = false,
                                                      };

                // The query is deferred, so parsing, sorting and every conversion actually run
                // here inside the try. Any exception is caught and discarded, and the list keeps
                // whatever items were added before the failure.
                this.AddRange(matchList);


            }
            catch (Exception) { }
        }

    }
}
