/// <summary>
/// Enums shared by the battle scripts. The first member of each is the default a new unit gets.
/// </summary>
public enum NPCTeams { TeamA, TeamB }

public enum NPCStates { Idle, Search, Chase, Strafe, Attack, Dead, Retreat }

public enum NPCWeapons { MELEE, PROJECTILE }

// Normal: no special rule.
public enum NPCEra { Normal, Giant, MageTower, Tanks, Airplane }

public enum AirForceTier { None, Plane }

// Matched against NPCManager.NPCMaterials.Type for team colours.
public enum NPCTypes { Soldier, Archer }
