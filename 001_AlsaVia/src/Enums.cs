namespace AlsaVia
{
	internal enum Level
	{
		Low = 0,
		Medium = 1,
		High = 2
	}

	internal enum RunState
	{
		Idle = 0,
		Running = 1,
		Paused = 2,
		Stopped = 3
	}

	internal enum Stage : int
	{
		First = 1,
		Second = 2,
		Third = 3,
		Fourth = 4,
		Fifth = 5,
		Sixth = 6
	}

	internal enum Tier
	{
		Primary = 1,
		Secondary = 2,
		Tertiary = 3
	}

	internal enum Verbosity
	{
		Silent = 0,
		Minimal = 1,
		Normal = 2,
		Detailed = 3
	}
}
