/*
 * Builds history records that describe how a worksite changed between its stored and updated
 * versions, with one record per changed field. Build fills one shared list in three passes: fixed
 * worksite fields, custom fields present in the update, and custom fields that disappeared. Every
 * record carries the same user, data container, worksite id and a single timestamp taken at
 * construction, so all entries from one update share an identical modification date.
 */
using Lordetro.Aquadvanced.Worksites.Infrastructure.Data.Entities;
using Lordetro.Aquadvanced.Worksites.Shared;
using Lordetro.Aquadvanced.Worksites.Shared.ExtensionMethods;

namespace Lordetro.Aquadvanced.Worksites.Infrastructure.Data.Repositories;

internal class WorksiteHistoryBuilder
{
    private readonly WorksiteEntity existingWorksiteEntity;
    private readonly WorksiteEntity updatedWorksiteEntity;
    private readonly string modificationUserName;
    private readonly int dataContainerId;
    /// <summary>
    /// Build returns this list itself rather than a copy, so each further call to Build appends the
    /// same records to it again.
    /// </summary>
    private readonly List<WorksiteHistoryEntity> worksiteHistories;
    private readonly DateTime dateTimeNow;

    public WorksiteHistoryBuilder(WorksiteEntity existingWorksiteEntity, WorksiteEntity updatedWorksiteEntity,
        string modificationUserName, int dataContainerId)
    {
        this.existingWorksiteEntity = existingWorksiteEntity;
        this.updatedWorksiteEntity = updatedWorksiteEntity;
        this.modificationUserName = modificationUserName;
        this.dataContainerId = dataContainerId;
        this.worksiteHistories = new List<WorksiteHistoryEntity>();
        dateTimeNow = ThreadContext.UtcNow;
    }

    public IEnumerable<WorksiteHistoryEntity> Build()
    {
        AddHistoriesForUpdatedWorksiteFields();

        // Without updated custom fields the pass for added or changed fields is skipped, but
        // removals are still checked below, so clearing all custom fields records one removal per
        // stored field.
        if (updatedWorksiteEntity.CustomFields.Any())
        {
            AddHistoriesForUpdatedCustomFields();
        }

        if (existingWorksiteEntity.CustomFields.Any())
        {
            AddHistoriesForRemovedCustomFields();
        }

        return worksiteHistories;
    }

    /// <summary>
    /// Each field is compared by value and recorded only when it differs. Operator, Status and
    /// Reason are compared by id, while the history stores labels taken from their navigations.
    /// </summary>
    private void AddHistoriesForUpdatedWorksiteFields()
    {
        if (updatedWorksiteEntity.Name != existingWorksiteEntity.Name)
        {
            this.worksiteHistories.Add(new WorksiteHistoryEntity
            {
                FieldName = "Name",
                User = modificationUserName,
                ModificationDate = dateTimeNow,
                OldValue = existingWorksiteEntity.Name,
                NewValue = updatedWorksiteEntity.Name,
                WorksiteId = updatedWorksiteEntity.Id,
                DataContainerId = dataContainerId,
            });
        }

        if (updatedWorksiteEntity.Code != existingWorksiteEntity.Code)
        {
            this.worksiteHistories.Add(new WorksiteHistoryEntity
            {
                FieldName = "Code",
                User = modificationUserName,
                ModificationDate = dateTimeNow,
                OldValue = existingWorksiteEntity.Code,
                NewValue = updatedWorksiteEntity.Code,
                WorksiteId = updatedWorksiteEntity.Id,
                DataContainerId = dataContainerId,
            });
        }

        if (updatedWorksiteEntity.Description != existingWorksiteEntity.Description)
        {
            this.worksiteHistories.Add(new WorksiteHistoryEntity
            {
                FieldName = "Description",
                User = modificationUserName,
                ModificationDate = dateTimeNow,
                OldValue = existingWorksiteEntity.Description,
                NewValue = updatedWorksiteEntity.Description,
                WorksiteId = updatedWorksiteEntity.Id,
                DataContainerId = dataContainerId,
            });
        }

        // The comparison uses the date values themselves; only the recorded old and new values are
        // turned into strings with ToUtcIsoString.
        if (updatedWorksiteEntity.StartDate != existingWorksiteEntity.StartDate)
        {
            this.worksiteHistories.Add(new WorksiteHistoryEntity
            {
                FieldName = "StartDate",
                User = modificationUserName,
                ModificationDate = dateTimeNow,
                OldValue = existingWorksiteEntity.StartDate.ToUtcIsoString(),
                NewValue = updatedWorksiteEntity.StartDate.ToUtcIsoString(),
                WorksiteId = updatedWorksiteEntity.Id,
                DataContainerId = dataContainerId,
            });
        }

        if (updatedWorksiteEntity.EndDate != existingWorksiteEntity.EndDate)
        {
            this.worksiteHistories.Add(new WorksiteHistoryEntity
            {
                FieldName = "EndDate",
                User = modificationUserName,
                ModificationDate = dateTimeNow,
                OldValue = existingWorksiteEntity.EndDate.ToUtcIsoString(),
                NewValue = updatedWorksiteEntity.EndDate.ToUtcIsoString(),
                WorksiteId = updatedWorksiteEntity.Id,
                DataContainerId = dataContainerId,
            });
        }

        // If an Operator navigation is not populated, the recorded value is null even though the
        // id changed.
        if (updatedWorksiteEntity.OperatorId != existingWorksiteEntity.OperatorId)
        {
            this.worksiteHistories.Add(new WorksiteHistoryEntity
            {
                FieldName = "Operator",
                User = modificationUserName,
                ModificationDate = dateTimeNow,
                OldValue = existingWorksiteEntity.Operator?.Label,
                NewValue = updatedWorksiteEntity.Operator?.Label,
                WorksiteId = updatedWorksiteEntity.Id,
                DataContainerId = dataContainerId,
            });
        }

        // Status is dereferenced without a null check, so both entities need their Status
        // navigation populated whenever the ids differ.
        if (updatedWorksiteEntity.StatusId != existingWorksiteEntity.StatusId)
        {
            this.worksiteHistories.Add(new WorksiteHistoryEntity
            {
                FieldName = "Status",
                User = modificationUserName,
                ModificationDate = dateTimeNow,
                OldValue = existingWorksiteEntity.Status.Label,
                NewValue = updatedWorksiteEntity.Status.Label,
                WorksiteId = updatedWorksiteEntity.Id,
                DataContainerId = dataContainerId,
            });
        }

        // When there is no Reason navigation, the free-text CustomReason is recorded instead, and
        // without a reason id an edited CustomReason is a change too.
        if (updatedWorksiteEntity.ReasonId != existingWorksiteEntity.ReasonId
            || (updatedWorksiteEntity.ReasonId is null && updatedWorksiteEntity.CustomReason != existingWorksiteEntity.CustomReason))
        {
            // Example: the old ReasonId is null with CustomReason "x", and the new ReasonId points
            // to a Reason labelled "Y" while the existing entity has no Reason navigation; the
            // record then holds OldValue "x" and NewValue "Y".
            this.worksiteHistories.Add(new WorksiteHistoryEntity
            {
                FieldName = "Reason",
                User = modificationUserName,
                ModificationDate = dateTimeNow,
                OldValue = existingWorksiteEntity.Reason?.Label ?? existingWorksiteEntity.CustomReason,
                NewValue = updatedWorksiteEntity.Reason?.Label ?? updatedWorksiteEntity.CustomReason,
                WorksiteId = updatedWorksiteEntity.Id,
                DataContainerId = dataContainerId,
            });
        }
    }

    private void AddHistoriesForUpdatedCustomFields()
    {
        foreach (WorksiteCustomFieldEntity? customFieldUpdated in updatedWorksiteEntity.CustomFields)
        {
            // Matching goes through the CustomFieldSetting navigation's Id, so that navigation
            // must be populated on both sides. A field with no stored counterpart calls
            // ToStringValue on null, so whether an addition is recorded depends on what that
            // extension returns for null.
            WorksiteCustomFieldEntity? customFieldExisting = existingWorksiteEntity.CustomFields
                ?.FirstOrDefault(c => c.CustomFieldSetting.Id == customFieldUpdated.CustomFieldSetting.Id);
            string? oldStringCustomField = customFieldExisting.ToStringValue();
            string? newStringCustomField = customFieldUpdated.ToStringValue();
            // Values are compared by their string forms, so two values that format identically
            // produce no record.
            if (oldStringCustomField != newStringCustomField)
            {
                this.worksiteHistories.Add(new WorksiteHistoryEntity
                {
                    FieldName = customFieldUpdated.CustomFieldSetting.Label,
                    User = modificationUserName,
                    ModificationDate = dateTimeNow,
                    OldValue = oldStringCustomField,
                    NewValue = newStringCustomField,
                    WorksiteId = updatedWorksiteEntity.Id,
                    DataContainerId = dataContainerId,
                });
            }
        }
    }

    private void AddHistoriesForRemovedCustomFields()
    {
        foreach (WorksiteCustomFieldEntity? existingCustomField in existingWorksiteEntity.CustomFields)
        {
            WorksiteCustomFieldEntity? customFieldUpdated = updatedWorksiteEntity.CustomFields
                ?.FirstOrDefault(c => c.CustomFieldSetting.Id == existingCustomField.CustomFieldSetting.Id);
            // Example: stored settings A and B with only A in the update give one record for B,
            // holding its old string value and a null new value.
            if (customFieldUpdated == null)
            {
                this.worksiteHistories.Add(new WorksiteHistoryEntity
                {
                    FieldName = existingCustomField.CustomFieldSetting.Label,
                    User = modificationUserName,
                    ModificationDate = dateTimeNow,
                    OldValue = existingCustomField.ToStringValue(),
                    NewValue = null,
                    WorksiteId = updatedWorksiteEntity.Id,
                    DataContainerId = dataContainerId,
                });
            }
        }
    }
}
