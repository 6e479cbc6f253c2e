/*
 * Declares reading the custom field settings of worksites, and writing them as one batch.
 */
using Lordetro.Aquadvanced.Worksites.Domain;

namespace Lordetro.Aquadvanced.Worksites.Application.Ports;

public interface IWorksiteCustomFieldSettingRepository
{
    Task<IEnumerable<CustomFieldSetting>> Get();

    Task Update(IEnumerable<CustomFieldSetting> worksiteCustomFieldsSettings);
}
