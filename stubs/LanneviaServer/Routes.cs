/*
 * Maps the HTTP operations onto a shared in-memory Store: definitions, records and related
 * records, chunked attachments, searches, teams, users, security groups, gallery images and
 * one-step actions. Each handler reads or changes the Store's lists directly. A failure is thrown
 * as ApiError, which carries its own status and code. Where a business object id is given,
 * Store.Members usually widens it to the object plus its group members, so a request made for a
 * group also matches the members' records. Local helpers shape saved records and teams into
 * answers, build not-found errors and resolve relationships and one-step action associations.
 */
#nullable enable
namespace LanneviaServer
{
    /// <summary>
    /// The API operations below /LanneviaAPI/api (all but token, service info and log-out), each working on the
    /// store.
    /// </summary>
    public static class Routes
    {
        public static void Map(RouteGroupBuilder api, Store store)
        {
            static object Saved(Record record) => new { busObId = record.BusObId, busObRecId = record.BusObRecId, busObPublicId = record.BusObPublicId, hasError = false };
            static object TeamOut(Team team) => new { teamId = team.TeamId, teamName = team.TeamName, type = "Team" };
            static ApiError NotFound(string what, string? id) => new(404, what + "NotFound", $"No {what} '{id}'.");
            Relationship RelationshipOf(Record parent, string id) =>
                store.SchemaOf(parent.BusObId).Relationships?.Find(r => r.RelationshipId == id) ?? throw NotFound("Relationship", id);
            bool Applies(OneStepAction action, string busObId) =>
                store.Members(store.AllSummaries().FirstOrDefault(s => s.Name == action.Association)?.BusObId).Contains(busObId);

            // Definitions.
            api.MapGet("/api/V1/getbusinessobjectsummary/busobname/{name}", (string name) =>
                store.AllSummaries().Where(s => string.Equals(s.Name, name, StringComparison.OrdinalIgnoreCase)).ToList());
            api.MapGet("/api/V1/getbusinessobjectsummary/busobid/{id}", (string id) => store.AllSummaries().Where(s => s.BusObId == id).ToList());
            api.MapGet("/api/V1/getbusinessobjectschema/busobid/{id}", (string id, bool? includerelationships) =>
            {
                var schema = store.SchemaOf(id);
                return includerelationships == true ? schema : new Schema { BusObId = schema.BusObId, Name = schema.Name, FirstRecIdField = schema.FirstRecIdField, FieldDefinitions = schema.FieldDefinitions };
            });
            api.MapPost("/api/V1/getbusinessobjecttemplate", (TemplateRequest request) =>
            {
                var fields = store.Templates[store.SchemaOf(request.BusObId).BusObId].Fields;
                return new
                {
                    fields = request.IncludeAll == true
                        ? fields
                        : fields.Where(f => request.FieldIds?.Contains(f.FieldId) == true || request.FieldNames?.Contains(f.Name) == true).ToList()
                };
            });

            // Records.
            api.MapGet("/api/V1/getbusinessobject/busobid/{busObId}/busobrecid/{recId}", (string busObId, string recId) => store.Find(busObId, recId));
            api.MapPost("/api/V1/getbusinessobjectbatch", (BatchReadRequest request) => new
            {
                responses = request.ReadRequests.Select(r => store.TryFind(r.BusObId, r.BusObRecId)
                    ?? new Record { BusObId = r.BusObId, BusObRecId = r.BusObRecId, HasError = true, ErrorCode = "RecordNotFound", ErrorMessage = $"No record '{r.BusObRecId}'." }).ToList()
            });
            api.MapPost("/api/V1/savebusinessobject", (Record request) => Saved(store.Save(request)));
            api.MapPost("/api/V1/saverelatedbusinessobject", (Record request) =>
            {
                var parent = store.Find(request.ParentBusObId, request.ParentBusObRecId);
                var relationship = RelationshipOf(parent, request.RelationshipId);
                request.BusObId = string.IsNullOrEmpty(request.BusObId) ? relationship.Target : request.BusObId;
                if (!store.Members(relationship.Target).Contains(request.BusObId))
                {
                    throw new ApiError(400, "InvalidRelatedBusObId", $"Relationship '{relationship.DisplayName}' does not hold {request.BusObId}.");
                }

                var child = store.Save(request);
                store.Set(child, "ParentRecID", parent.BusObRecId);
                store.Set(child, "ParentTypeID", parent.BusObId);
                if (!store.Links.Contains((relationship.RelationshipId, parent.BusObRecId, child.BusObRecId)))
                {
                    store.Links.Add((relationship.RelationshipId, parent.BusObRecId, child.BusObRecId));
                }

                return Saved(child);
            });
            api.MapGet("/api/V1/getrelatedbusinessobject/parentbusobid/{parentBusObId}/parentbusobrecid/{parentRecId}/relationshipid/{relationshipId}",
                (string parentBusObId, string parentRecId, string relationshipId) =>
                {
                    var parent = store.Find(parentBusObId, parentRecId);
                    var relationship = RelationshipOf(parent, relationshipId);
                    var related = store.Links.Where(l => l.RelationshipId == relationship.RelationshipId && l.ParentRecId == parent.BusObRecId)
                        .Select(l => store.Records.Find(r => r.BusObRecId == l.ChildRecId)).ToList();
                    return new { relatedBusinessObjects = related, totalRecords = related.Count };
                });

            // Attachments: uploaded in chunks (offset into the file), listed per record, read back whole.
            api.MapPost("/api/V1/uploadbusinessobjectattachment/filename/{fileName}/busobid/{busObId}/busobrecid/{recId}/offset/{offset}/totalsize/{totalSize}",
                async (HttpRequest http, string fileName, string busObId, string recId, int offset, int totalSize, string? attachmentId, string? displayText) =>
                {
                    var record = store.Find(busObId, recId);
                    using var body = new MemoryStream();
                    await http.Body.CopyToAsync(body);
                    var index = store.Attachments.FindIndex(a => a.Id == attachmentId);
                    if (index < 0 && offset != 0)
                    {
                        throw NotFound("Attachment", attachmentId);
                    }

                    var old = index < 0 ? Array.Empty<byte>() : store.Attachments[index].Data;
                    var data = new byte[Math.Max(old.Length, offset + (int)body.Length)];
                    old.CopyTo(data, 0);
                    body.ToArray().CopyTo(data, offset);
                    var attachment = (Id: index < 0 ? Store.NewId() : attachmentId, record.BusObId, record.BusObRecId, fileName, string.IsNullOrEmpty(displayText) ? fileName : displayText, data);
                    if (index < 0)
                    {
                        store.Attachments.Add(attachment);
                    }
                    else
                    {
                        store.Attachments[index] = attachment;
                    }

                    return Results.Text(attachment.Id);
                });
            api.MapPost("/api/V1/getbusinessobjectattachments", (ReadRequest request) => new
            {
                attachments = store.Attachments.Where(a => a.BusObRecId == request.BusObRecId && store.Members(request.BusObId).Contains(a.BusObId))
                    .Select(a => new { attachmentId = a.Id, busObId = a.BusObId, busObRecId = a.BusObRecId, displayText = a.DisplayText, attachmentFileName = a.FileName }).ToList()
            });
            api.MapGet("/api/V1/getbusinessobjectattachment/attachmentid/{id}/busobid/{busObId}/busobrecid/{recId}", (string id, string busObId, string recId) =>
            {
                var attachment = store.Attachments.Find(a => a.Id == id && a.BusObRecId == recId && store.Members(busObId).Contains(a.BusObId));
                return attachment.Id == null ? throw NotFound("Attachment", id) : Results.File(attachment.Data, "application/octet-stream", attachment.FileName);
            });

            // Searches.
            api.MapPost("/api/V1/getsearchresults", (SearchRequest request) => new { businessObjects = store.Search(request) });
            api.MapPost("/api/V1/getquicksearchresults", (QuickSearchRequest request) => new
            {
                groups = request.BusObIds.Select(id => new
                {
                    title = store.AllSummaries().FirstOrDefault(s => s.BusObId == id)?.DisplayName,
                    simpleResultsListItems = store.Records.Where(r => store.Members(id).Contains(r.BusObId))
                        .SelectMany(r => r.Fields.Where(f => f.Value?.Contains(request.SearchText ?? string.Empty, StringComparison.OrdinalIgnoreCase) == true).Take(1)
                            .Select(f => new { busObId = r.BusObId, busObRecId = r.BusObRecId, publicId = r.BusObPublicId, title = f.Value }))
                        .ToList()
                }).ToList()
            });

            // Teams, users and security groups.
            api.MapGet("/api/V2/getteams", () => new { teams = store.Teams.Select(TeamOut).ToList() });
            api.MapGet("/api/V2/getusersteams/userrecordid/{id}", (string id) => new { teams = store.Teams.Where(t => store.TeamMembers.Contains((id, t.TeamId))).Select(TeamOut).ToList() });
            api.MapPost("/api/V1/saveteammember", (TeamMemberRequest request) =>
            {
                var team = store.Teams.Find(t => t.TeamId == request.TeamId) ?? throw NotFound("Team", request.TeamId);
                var user = store.Records.Find(r => r.BusObRecId == request.UserRecordId) ?? throw NotFound("User", request.UserRecordId);
                if (!store.TeamMembers.Contains((user.BusObRecId, team.TeamId)))
                {
                    store.TeamMembers.Add((user.BusObRecId, team.TeamId));
                }

                if (request.SetAsDefaultTeam == true)
                {
                    store.Set(user, "DefaultTeamID", team.TeamId);
                    store.Set(user, "DefaultTeamName", team.TeamName);
                    store.Touch(user);
                }

                return new { hasError = false };
            });
            api.MapGet("/api/V3/getuserbyloginid", (string loginId) =>
            {
                var account = store.Accounts.Find(a => string.Equals(a.LoginId, loginId, StringComparison.OrdinalIgnoreCase)) ?? throw NotFound("User", loginId);
                var fields = store.Records.Find(r => r.BusObRecId == account.UserRecId)?.Fields ?? new List<Field>();
                return new { recordId = account.UserRecId, loginId = account.LoginId, securityGroupId = account.SecurityGroupId, fields };
            });
            api.MapPost("/api/V2/saveuser", (UserSaveRequest request) =>
            {
                var account = string.IsNullOrEmpty(request.BusObRecId) ? null : store.Accounts.Find(a => a.UserRecId == request.BusObRecId);
                if (account == null)
                {
                    if (string.IsNullOrEmpty(request.LoginId) || string.IsNullOrEmpty(request.Password))
                    {
                        throw new ApiError(400, "LoginIdRequired", "A new user needs a login id and a password.");
                    }

                    if (store.Accounts.Any(a => string.Equals(a.LoginId, request.LoginId, StringComparison.OrdinalIgnoreCase)))
                    {
                        throw new ApiError(400, "LoginIdInUse", $"Login id '{request.LoginId}' is already in use.");
                    }

                    account = new Account { LoginId = request.LoginId };
                }

                var record = store.Save(new Record { BusObId = request.BusObId, BusObRecId = request.BusObRecId, Fields = request.UserInfoFields });
                account.UserRecId = record.BusObRecId;
                account.Password = string.IsNullOrEmpty(request.Password) ? account.Password : request.Password;
                account.SecurityGroupId = request.SecurityGroupId ?? account.SecurityGroupId;
                if (!store.Accounts.Contains(account))
                {
                    store.Accounts.Add(account);
                }

                return Saved(record);
            });
            api.MapGet("/api/V2/getsecuritygroups", () => new { securityGroups = store.SecurityGroups });

            // Gallery images: kept by name, in the folders of the Global scope.
            api.MapGet("/api/V1/getgalleryimage/name/{name}", (string name) =>
                store.Gallery.TryGetValue(name, out var image) ? Results.File(image.Data, "application/octet-stream") : throw NotFound("Image", name));
            api.MapGet("/api/V1/getgalleryimages/scope/{scope}", (string scope) =>
            {
                if (!string.Equals(scope, "Global", StringComparison.OrdinalIgnoreCase))
                {
                    throw NotFound("Scope", scope);
                }

                object Items(string folder) => store.Gallery.Where(i => i.Value.Folder == folder).Select(i => new { name = i.Key, standInKey = i.Key }).ToList();
                return new
                {
                    root = new
                    {
                        id = string.Empty,
                        name = "Global",
                        childFolders = store.GalleryFolders.Select(f => new { id = f.Id, name = f.Name, childFolders = new object[0], childItems = Items(f.Id) }).ToList(),
                        childItems = Items(string.Empty)
                    }
                };
            });
            api.MapPost("/api/V1/savegalleryimage", (GalleryImageRequest request) =>
            {
                var folder = request.Folder ?? string.Empty;
                var data = new byte[(request.Base64EncodedImageData?.Length ?? 0) * 3 / 4];
                if (string.IsNullOrEmpty(request.Name) || !Convert.TryFromBase64String(request.Base64EncodedImageData ?? string.Empty, data, out var length))
                {
                    throw new ApiError(400, "InvalidImage", "An image needs a name and base64 data.");
                }

                if (folder != string.Empty && store.GalleryFolders.All(f => f.Id != folder))
                {
                    throw NotFound("Folder", folder);
                }

                store.Gallery[request.Name] = (folder, data[..length]);
                return new { name = request.Name, standInKey = request.Name, hasError = false };
            });

            // One-step actions: listed per business object, in their folders; running one sets its fields.
            api.MapGet("/api/V1/getonestepactions/association/{association}", (string association) =>
            {
                var actions = store.OneStepActions.Where(a => Applies(a, association)).ToList();
                object Items(IEnumerable<OneStepAction> list) => list.Select(a => new { name = a.Name, standInKey = a.StandInKey }).ToList();
                return new
                {
                    root = new
                    {
                        id = association,
                        name = store.SummaryOf(association).Name,
                        childFolders = actions.Where(a => !string.IsNullOrEmpty(a.Folder)).GroupBy(a => a.Folder)
                            .Select(g => new { id = g.Key, name = g.Key, childFolders = new object[0], childItems = Items(g) }).ToList(),
                        childItems = Items(actions.Where(a => string.IsNullOrEmpty(a.Folder)))
                    }
                };
            });
            api.MapPost("/api/V1/runonestepaction", (OneStepRequest request) =>
            {
                var action = store.OneStepActions.Find(a => a.StandInKey == request.OneStepActionStandInKey) ?? throw NotFound("OneStepAction", request.OneStepActionStandInKey);
                var record = store.Find(request.BusObId, request.BusObRecId);
                if (!Applies(action, record.BusObId))
                {
                    throw new ApiError(400, "OneStepActionNotForBusOb", $"'{action.Name}' does not run on {store.SummaryOf(record.BusObId).Name}.");
                }

                foreach (var (name, value) in action.Set)
                {
                    store.Set(record, name, value);
                }

                store.Touch(record);
                return new { completed = true, hasError = false };
            });
        }
    }
}
