	/// <summary>
	/// Clone builder modes: CloneIndividual (0, the default) or CloneGroup (1).
	/// </summary>
	public enum SplinePathCloneBuilderMode
	{
	CloneIndividual,
	CloneGroup
	}
