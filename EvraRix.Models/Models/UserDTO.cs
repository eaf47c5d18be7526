/*
 * Carries a login session both as JSON and as a row in the local User table. The attributes on
 * each property decide where it goes. Column properties are stored, and most also map to a JSON
 * name. Ignore properties, such as the request credentials, travel only in JSON. JsonIgnore
 * properties, DeviceToken and TokenExpiresIn, stay local. The JSON names follow OAuth token fields
 * such as access_token, expires_in and refresh_token.
 */
using System;
using SQLite;
using EvraRix.Models;
using Newtonsoft.Json;

namespace EvraRix.Models.Models
{
    [Table("User")]
    public class UserDTO : EntityBase
    {
        [Column("DeviceToken"), JsonIgnore]
        public string DeviceToken { get; set; }

        [Column("UserName"), JsonProperty("username")]
        public string UserName { get; set; }

        [Column("Device"), JsonProperty("devicecode")]
        public string DeviceCode { get; set; }

        [Ignore, JsonProperty("client_id")]
        public string ClientID { get; set; }

        [Ignore, JsonProperty("client_secret")]
        public string ClientSecret { get; set; }

        [Ignore, JsonProperty("password")]
        public string Password { get; set; }

        [Ignore, JsonProperty("grant_type")]
        public string GrantType { get; set; }

        [Column("Token"), JsonProperty("access_token")]
        public string AcessToken { get; set; }

        [Ignore, JsonProperty("token_type")]
        public string TokenType { get; set; }

        /// <summary>
        /// Stored in the Expire column and read from expires_in, which OAuth gives as a count of
        /// seconds.
        /// </summary>
        [Column("Expire"), JsonProperty("expires_in")]
        public long ExpireIn { get; set; }

        /// <summary>
        /// Gets or sets the data login.
        /// </summary>
        /// <value>
        /// The data login.
        /// </value>
        [Column("DateLogin")]
        public long DataLogin { get; set; }

        [Column("RefreshToken"), JsonProperty("refresh_token")]
        public string RefreshToken { get; set; }

        [Column("DeviceName"), JsonProperty("devicename")]
        public string DeviceName { get; set; }

        [Column("DeviceType"), JsonProperty("devicetype")]
        public string DeviceType { get; set; }

        /// <summary>
        /// Gets or sets the tema.
        /// </summary>
        /// <value>
        /// The tema.
        /// </value>
        [Column("Theme"), JsonProperty("tema")]
        public string Theme { get; set; }

        /// <summary>
        /// Has no JSON mapping, so only local code sets it, unlike ExpireIn.
        /// </summary>
        [Column("TokenExpiresIn"), JsonIgnore]
        public DateTime TokenExpiresIn { get; set; }
    }
}
