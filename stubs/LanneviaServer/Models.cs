namespace LanneviaServer
{
    /// <summary>
    /// One field of a record, template or save request.
    /// </summary>
    public class Field
    {
        public string FieldId { get; set; }
        public string Name { get; set; }
        public string DisplayName { get; set; }
        public string Value { get; set; }
        public string Html { get; set; }
        public bool? Dirty { get; set; }
    }

    /// <summary>
    /// A business-object record as read and searched; also the body of save and related save.
    /// </summary>
    public class Record
    {
        public string BusObId { get; set; }
        public string BusObRecId { get; set; }
        public string BusObPublicId { get; set; }
        public List<Field> Fields { get; set; }
        public string ParentBusObId { get; set; }
        public string ParentBusObRecId { get; set; }
        public string RelationshipId { get; set; }
        public bool? HasError { get; set; }
        public string ErrorCode { get; set; }
        public string ErrorMessage { get; set; }
    }

    /// <summary>
    /// A business-object summary; a group lists its members in GroupSummaries.
    /// </summary>
    public class Summary
    {
        public string BusObId { get; set; }
        public string Name { get; set; }
        public string DisplayName { get; set; }
        public bool? Group { get; set; }
        public List<Summary> GroupSummaries { get; set; }
    }

    /// <summary>
    /// The schema of a business object: its fields and the relationships it owns.
    /// </summary>
    public class Schema
    {
        public string BusObId { get; set; }
        public string Name { get; set; }
        public string FirstRecIdField { get; set; }
        public List<FieldDefinition> FieldDefinitions { get; set; }
        public List<Relationship> Relationships { get; set; }
    }

    public class FieldDefinition
    {
        public string FieldId { get; set; }
        public string Name { get; set; }
        public string DisplayName { get; set; }
        public string Type { get; set; }
    }

    public class Relationship
    {
        public string RelationshipId { get; set; }
        public string DisplayName { get; set; }
        public string Target { get; set; }
    }

    public class Template
    {
        public string BusObId { get; set; }
        public List<Field> Fields { get; set; }
    }

    public class TemplateRequest
    {
        public string BusObId { get; set; }
        public List<string> FieldIds { get; set; }
        public List<string> FieldNames { get; set; }
        public bool? IncludeAll { get; set; }
    }

    public class Filter
    {
        public string FieldId { get; set; }
        public string Operator { get; set; }
        public string Value { get; set; }
    }

    public class SearchRequest
    {
        public string BusObId { get; set; }
        public List<string> Fields { get; set; }
        public List<Filter> Filters { get; set; }
        public bool? IncludeAllFields { get; set; }
        public int? PageSize { get; set; }
    }

    public class QuickSearchRequest
    {
        public List<string> BusObIds { get; set; }
        public string SearchText { get; set; }
    }

    public class BatchReadRequest
    {
        public List<ReadRequest> ReadRequests { get; set; }
    }

    public class ReadRequest
    {
        public string BusObId { get; set; }
        public string BusObRecId { get; set; }
    }

    public class Team
    {
        public string TeamId { get; set; }
        public string TeamName { get; set; }
    }

    /// <summary>
    /// A login of the server: its password, and the UserInfo record it belongs to.
    /// </summary>
    public class Account
    {
        public string LoginId { get; set; }
        public string Password { get; set; }
        public string SecurityGroupId { get; set; }
        public string UserRecId { get; set; }
    }

    /// <summary>
    /// Body of saveuser (create or change an account with its UserInfo record).
    /// </summary>
    public class UserSaveRequest : Account
    {
        public string BusObId { get; set; }
        public string BusObRecId { get; set; }
        public List<Field> UserInfoFields { get; set; }
    }

    public class TeamMemberRequest
    {
        public string TeamId { get; set; }
        public string UserRecordId { get; set; }
        public bool? IsTeamManager { get; set; }
        public bool? SetAsDefaultTeam { get; set; }
    }

    public class GalleryImageRequest
    {
        public string Name { get; set; }
        public string Folder { get; set; }
        public string Base64EncodedImageData { get; set; }
    }

    public class OneStepRequest
    {
        public string BusObId { get; set; }
        public string BusObRecId { get; set; }
        public string OneStepActionStandInKey { get; set; }
    }

    /// <summary>
    /// A one-step action of the seed: the fields it sets on a record of its business object.
    /// </summary>
    public class OneStepAction
    {
        public string StandInKey { get; set; }
        public string Name { get; set; }
        public string Association { get; set; }
        public string Folder { get; set; }
        public Dictionary<string, string> Set { get; set; }
    }

    /// <summary>
    /// What only the server holds (seed.json): clients, accounts, DEMO group and team, gallery folders, actions.
    /// </summary>
    public class Seed
    {
        public string Culture { get; set; }
        public Dictionary<string, string> Clients { get; set; }
        public List<Account> Accounts { get; set; }
        public List<SecurityGroup> SecurityGroups { get; set; }
        public List<Team> Teams { get; set; }
        public List<string> GalleryFolders { get; set; }
        public List<OneStepAction> OneStepActions { get; set; }
    }

    public class SecurityGroup
    {
        public string GroupId { get; set; }
        public string GroupName { get; set; }
    }
}
