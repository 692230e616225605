/*
 * Routes logging through six public static delegate fields, each initialized to a private method
 * that appends one prefixed line to TestText, which is brought in by the using static Test
 * directive. The fields are writable, so a caller that invokes a field can have that log kind
 * redirected by assigning a different method to it. The object variants call message.ToString(),
 * while the format variants build the text with string.Format before appending.
 */
using UnityEngine;
using static Test;
namespace VelroVia
{
    /// <summary>
    /// 日志调试
    /// </summary>
    public class LogDebug
    {
        /// <summary>
        /// 声明委托
        /// </summary>
        public delegate void GameDebugLog(object message);
        /// <summary>
        /// 声明委托,格式
        /// </summary>
        public delegate void GameDebugLogFormat(string format, params object[] args);
        /// <summary>
        /// 实例化委托，调试日志
        /// </summary>
        public static GameDebugLog Log = MyLog;
        /// <summary>
        /// 实例化委托，错误日志
        /// </summary>
        public static GameDebugLog LogError = MyLogError;
        /// <summary>
        /// 实例化委托，警告日志
        /// </summary>
        public static GameDebugLog LogWarning = MyLogWarning;
        /// <summary>
        /// 实例化委托，调试日志,格式
        /// </summary>
        public static GameDebugLogFormat LogFormat = MyLogFormat;
        /// <summary>
        /// 实例化委托，错误日志,格式
        /// </summary>
        public static GameDebugLogFormat LogErrorFormat = MyLogErrorFormat;
        /// <summary>
        /// 实例化委托，警告日志,格式
        /// </summary>
        public static GameDebugLogFormat LogWarningFormat = MyLogWarningFormat;

        static GameDebugLog cachedLog;
        static GameDebugLog cachedLogError;
        static GameDebugLog cachedLogWarning;

        static GameDebugLogFormat cachedLogFormat;
        static GameDebugLogFormat cachedLogErrorFormat;
        static GameDebugLogFormat cachedLogWarningFormat;

        /// <summary>
        /// 调试日志
        /// </summary>
        /// <param name="message">日志信息</param>
        private static void MyLog(object message)
        {
            // The prefix names the method, so Log(5) appends "MyLog 5"; a null message throws
            // NullReferenceException from the ToString call.
            TestText.AppendLine("MyLog " + message.ToString());
        }
        /// <summary>
        /// 错误日志
        /// </summary>
        /// <param name="message">日志信息</param>
        private static void MyLogError(object message)
        {
            // Same shape as MyLog with the "MyLogError " prefix; no call into Unity's Debug
            // happens here.
            TestText.AppendLine("MyLogError " + message.ToString());
        }
        /// <summary>
        /// 警告日志
        /// </summary>
        /// <param name="message">日志信息</param>
        private static void MyLogWarning(object message)
        {
            TestText.AppendLine("MyLogWarning " + message.ToString());
        }
        /// <summary>
        /// 调试日志,格式
        /// </summary>
        /// <param name="format">日志信息</param>
        private static void MyLogFormat( string format , params object [] args )
        {
            // LogFormat("{0}/{1}", 3, 10) appends "MyLogFormat 3/10"; a placeholder index past the
            // end of args makes string.Format throw FormatException, and nothing is appended.
            TestText.AppendLine("MyLogFormat " + string.Format(format, args));
        }
        /// <summary>
        /// 错误日志,格式
        /// </summary>
        /// <param name="format">日志信息</param>
        private static void MyLogErrorFormat(string format, params object[] args)
        {
            TestText.AppendLine("MyLogErrorFormat " + string.Format(format, args));
        }
        /// <summary>
        /// 警告日志,格式
        /// </summary>
        /// <param name="format">日志信息</param>
        private static void MyLogWarningFormat(string format, params object[] args)
        {
            // As with the other format variants, a null format makes string.Format throw
            // ArgumentNullException before anything is appended.
            TestText.AppendLine("MyLogWarningFormat " + string.Format(format, args));
        }
    }
}
