/*
 * Creates an IDAL.IMusic implementation chosen by a type name at run time, loading the DAL
 * assembly and instantiating that type through reflection.
 */
using System;
using System.Linq;
using System.Reflection;

namespace DALFactory
{
    /// <summary>
    /// 通过反射实例化具体的DAL层
    /// </summary>
    public static class DataAccess
    {
        public static IDAL.IMusic CreateMusic(string source)
        {
            //如果source 形如 DAL.SqlServer 这种，就不用添加namespace前缀
            if (source.Contains('.'))
            {
                return (IDAL.IMusic)Assembly.Load("DAL").CreateInstance(source);
            }
            else
            {
                // A bare name such as SqlServer becomes DAL.SqlServer; if no such type exists,
                // CreateInstance returns null, so the caller receives null.
                return (IDAL.IMusic)Assembly.Load("DAL").CreateInstance("DAL." + source);
            }
        }
    }
}
