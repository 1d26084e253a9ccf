/*
 * Selects what a footer computes or shows. Null is the enum's default value, so a FunctionType
 * field that is never set reads as Null.
 */
namespace Evrerel.ImportExport
{
    public enum FunctionType
    {
        Null = 0,

        /// <summary>
        /// 求和
        /// </summary>
        Sum = 1,

        /// <summary>
        /// 求平均值
        /// </summary>
        Avarage = 2,

        /// <summary>
        /// 求个数
        /// </summary>
        Count = 3,

        /// <summary>
        /// 使用自定义文本
        /// </summary>
        String = 4
    }
}
