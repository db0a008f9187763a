// Lets the player stand-in (stubs/Player) reach the engine stand-in's object list.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Player")]
