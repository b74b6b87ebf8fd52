/*
 * Profile data deserialised with Newtonsoft.Json. Each JsonProperty attribute maps a lower-case or
 * snake_case JSON key, such as verified_email or given_name, to the matching property. Absent keys
 * leave a property null, or false for VerifiedEmail.
 */
using Newtonsoft.Json;

namespace ElneRen.Entities
{
    [JsonObject]
    public class User
    {
        [JsonProperty(PropertyName = "id")]
        public string Id { get; set; }

        [JsonProperty(PropertyName = "email")]
        public string Email { get; set; }

        [JsonProperty(PropertyName = "verified_email")]
        public bool VerifiedEmail { get; set; }

        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "given_name")]
        public string GivenName { get; set; }

        [JsonProperty(PropertyName = "family_name")]
        public string FamilyName { get; set; }

        [JsonProperty(PropertyName = "link")]
        public string Link { get; set; }

        [JsonProperty(PropertyName = "picture")]
        public string Picture { get; set; }

        [JsonProperty(PropertyName = "gender")]
        public string Gender { get; set; }
    }
}
