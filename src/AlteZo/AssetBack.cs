/*
 * AssetBack carries a load callback, its ResHandle and a nxt link. Each construction or Revive
 * draws a fresh guid from a static counter starting at 1. Dispose clears every reference and sets
 * guid to 0 so a pooled instance cannot be confused with a live one.
 */
using System;

namespace AlteZo
{
    //资产回调函数
    public class AssetBack : IPool, IDisposable
    {
        private static uint GlobalGuid = 1;

        /// <summary>
        /// 资源加载进度
        /// </summary>
        public ResHandle _reshandle;
        /// <summary>
        /// 委托
        /// </summary>
        public Action<ResHandle> onFinish; // 回调函数
        /// <summary>
        /// Link to another callback, so several callbacks can form a chain.
        /// </summary>
        public AssetBack nxt;
        uint _guid;        

        //容器构造函数，必须实现
        public AssetBack()
        {
            _guid = GlobalGuid++;
        }

        public void Revive()
        {
            // Revive gives a reused instance a new guid, so ids handed out earlier never match it
            // again.
            _guid = GlobalGuid++;
        }
        //获取唯一id
        public uint guid { get { return _guid; } }                

        public ResHandle resHandle { get { return _reshandle; } set { _reshandle = value; } }               

        //回收
        public void Dispose()
        {
            _reshandle = null;
            onFinish = null;
            nxt = null;
            _guid = 0;
        }

    }
}
