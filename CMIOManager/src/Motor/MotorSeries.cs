using System.ComponentModel;

namespace CMIOManager.Motor
{
    /// <summary>
    /// The series a motor names when it is identified.
    /// </summary>
    public enum MotorSeries
    {
        [Description("unknown")]
        Unknown,
        [Description("CM1")]
        CM1,
        [Description("CM2")]
        CM2,
        [Description("CM3")]
        CM3
    }
}
