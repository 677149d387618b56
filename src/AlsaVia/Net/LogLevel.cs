/*
 * Gives six levels whose numeric values, 0 to 5, match their names.
 */
namespace AlsaVia.Net;


internal enum LogLevel
{
	Level0,
	Level1,
	Level2,
	Level3,
	Level4,
	Level5
}
