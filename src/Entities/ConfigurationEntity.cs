/*
 * Holds a configuration row: a labelled, dated value for an asset under a constraint within a
 * worksite. ConfigurationEntityMapping converts it to and from the domain type and reads Worksite
 * and Constraint to build registered constraints.
 */
using System;
using System.Collections.Generic;

namespace Lordetro.Aquadvanced.Worksites.Infrastructure.Data.Entities;
/// <summary>
/// Represents a data entity associated to an <see cref="Configuration"/> domain entity.
/// </summary>
internal class ConfigurationEntity
{
  public Guid Id { get; set; }

  public int DataContainerId { get; set; }

  public DateTime StartDate { get; set; }

  public DateTime EndDate { get; set; }

  public AssetEntity Asset { get; set; }

  public Guid AssetId { get; set; }

  public string Label { get; set; }

  public decimal? Value { get; set; }

  /// <summary>
  /// When mapping to the domain, the constraint's unit is used if present, and this one only
  /// otherwise.
  /// </summary>
  public UnitEntity Unit { get; set; }

  public int? UnitId { get; set; }

  public ConstraintEntity Constraint { get; set; }

  public int ConstraintId { get; set; }

  public WorksiteEntity? Worksite { get; set; }

  public Guid WorksiteId { get; set; }

  public List<ConfigurationCustomFieldEntity> ConfigurationCustomFields { get; set; } = [];
}
