// Stand-in for DOTween, written for this project: the enums the game names, with the members it uses
// (Ease keeps the usual In/Out/InOut families of three so the curves can be worked out by family).
namespace DG.Tweening
{
	public enum Ease
	{
		Unset, Linear,
		InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic,
		InQuart, OutQuart, InOutQuart, InQuint, OutQuint, InOutQuint, InExpo, OutExpo, InOutExpo,
		InCirc, OutCirc, InOutCirc, InElastic, OutElastic, InOutElastic, InBack, OutBack, InOutBack,
		InBounce, OutBounce, InOutBounce, Flash
	}

	public enum LoopType { Restart, Yoyo, Incremental }
	public enum RotateMode { Fast, FastBeyond360, LocalAxisAdd }
	public enum PathType { Linear }
	public enum PathMode { Full3D }
	public enum AutoPlay { None, All }
	public enum UpdateType { Normal, Fixed }
	public enum AxisConstraint { None, Y }
}
