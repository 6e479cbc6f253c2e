/*
 * Declares reading the custom field settings of configurations, and writing them as one batch.
 */
using Lordetro.Aquadvanced.Worksites.Domain;

namespace Lordetro.Aquadvanced.Worksites.Application.Ports;

public interface IConfigurationCustomFieldSettingRepository
{
    Task<IEnumerable<CustomFieldSetting>> Get();

    Task Update(IEnumerable<CustomFieldSetting> configurationsCustomFieldsSettings);
}
