/*
 * Data contracts for a JSON squad list: Players maps the "players" array, and PlayerDetails maps
 * each entry's camel-case keys onto properties.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace ElneRen.Entities
{
    [DataContract]
    public class Players
    {
        [DataMember(Name = "players")]
        public List<PlayerDetails> PlayerDetails { get; set; }

    }
    [DataContract]
    public class PlayerDetails
    {
        [DataMember(Name = "id")]
        public int Id { get; set; }
        [DataMember(Name = "name")]
        public string Name { get; set; }
        [DataMember(Name = "position")]
        public string Position { get; set; }
        [DataMember(Name = "jerseyNumber")]
        public int JerseyNumber { get; set; }
        /// <summary>
        /// The JSON key is "dateOfBirth" even though the property is spelled DateOfBirthd; renaming
        /// the property is harmless as long as the Name stays.
        /// </summary>
        [DataMember(Name = "dateOfBirth")]
        public DateTime DateOfBirthd { get; set; }
        [DataMember(Name = "nationality")]
        public string Nationality { get; set; }
        [DataMember(Name = "contractUntil")]
        public DateTime ContractUntil  { get; set; }
        [DataMember(Name = "marketValue")]
        public string MarketValue { get; set; }
    }
}
