/*
 * JSON models for a login response: the user record, its tokens and its roles in each
 * organization, mapped with Newtonsoft.Json attributes. OrganizationRole pairs a Role, which lists
 * permission names, with an Organization, which has a Type and Locations. Fields missing from the
 * JSON keep their defaults: null strings and lists, false flags and DateTime.MinValue.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Lanviza.Services.Cloud
{
    [Serializable]
    public class PostLoginModel
    {
        /// <summary>
        /// The explicit parameterless constructor lets the serializer create the object before it
        /// fills in the properties.
        /// </summary>
        public PostLoginModel()
        {
        }

        [JsonProperty("_id")]
        public string Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("mobile")]
        public string Mobile { get; set; }

        [JsonProperty("email")]
        public string Email { get; set; }

        /// <summary>
        /// Each entry links one role to one organization, so a user in two organizations has at
        /// least two entries.
        /// </summary>
        [JsonProperty("roles")]
        public List<OrganizationRole> Roles { get; set; }

        [JsonProperty("is_active")]
        public bool IsActive { get; set; }

        [JsonProperty("is_archived")]
        public bool IsArchived { get; set; }

        [JsonProperty("created_at")]
        public DateTime CreatedAt { get; set; }

        [JsonProperty("updated_at")]
        public DateTime UpdatedAt { get; set; }

        [JsonProperty("token")]
        public string Token { get; set; }

        [JsonProperty("refresh_token")]
        public string RefreshToken { get; set; }

        /// <summary>
        /// This key is camelCase, unlike the snake_case keys around it, so a rename must keep the
        /// exact spelling.
        /// </summary>
        [JsonProperty("serviceAccount")]
        public string ServiceAccountID { get; set; }
    }

    public class Role
    {
        [JsonProperty("_id")]
        public string Id { get; set; }

        [JsonProperty("permissions")]
        public List<string> Permissions { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }
    }

    /// <summary>
    /// Inside Lanviza.Services.Cloud this class hides System.Type, so Type here and in Organization
    /// refers to this class.
    /// </summary>
    public class Type
    {
        [JsonProperty("_id")]
        public string Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }
    }

    public class Organization
    {
        [JsonProperty("_id")]
        public string Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("organization_role")]
        public string OrganizationRole { get; set; }

        /// <summary>
        /// Deserialized from a nested object that has its own _id and name keys.
        /// </summary>
        [JsonProperty("type")]
        public Type Type { get; set; }

        [JsonProperty("locations")]
        public List<Location> Locations { get; set; }

        [JsonProperty("bigquery_dataset_id")]
        public string BigQueryDatasetID { get; set; }

        [JsonProperty("migrationDicomStore")]
        public string MigrationDicomPath { get; set; }
    }

    public class Location
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("address")]
        public string Address { get; set; }

        [JsonProperty("dicom_path")]
        public string DicomPath { get; set; }

        [JsonProperty("bigquery_table_id")]
        public string BigQueryTableID { get; set; }
    }

    public class OrganizationRole
    {
        [JsonProperty("role")]
        public Role Role { get; set; }

        [JsonProperty("organization")]
        public Organization Organization { get; set; }
    }
}
