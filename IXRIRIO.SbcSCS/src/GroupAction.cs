namespace IXRIRIO.SbcSCS
{
    /// <summary>
    /// internal group action
    /// </summary>
	enum GroupAction
	{
        /// <summary>
        /// nothing to do
        /// </summary>
		NOTHING = 0,

        /// <summary>
        /// read async
        /// </summary>
		READ_ASYNC = 1,

        /// <summary>
        /// write async
        /// </summary>
		WRITE_ASYNC = 2,

        /// <summary>
        /// cyckly read
        /// </summary>
		CYCLIC = 3
	}
}
