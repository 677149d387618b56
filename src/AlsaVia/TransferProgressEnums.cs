/*
 * Internal enums for progress stage and transfer direction; ProgressStageEx adds an Aborted stage.
 */
namespace AlsaVia {

    internal enum ProgressStage {
        None = 0,
        Started = 1,
        Finished = 2,
    }

    internal enum TransferDirection {
        Download = 1,
        Upload = 2,
    }

    internal enum ProgressStageEx {
        None = 0,
        Started = 1,
        Finished = 2,
        Aborted = 3,
    }
}
