/*
 * Loads three component assemblies from TOAD_FrameworkInfomation.DBSourcePath once, in the static
 * constructor, and keeps the instances and their types in public static fields. Every other method
 * is a thin reflection wrapper that looks up a method by name on one of those instances and
 * invokes it. Most wrappers swallow failures and return an empty string, 0, or nothing. SJTQ_Vfp
 * passes failures through instead. The static constructor must succeed before any wrapper can run,
 * and InitFrameworkInfomation later repoints the updater's path.
 */
using System; 
using System.Data; 
using System.Reflection;

namespace IXTATIX.Client.Common
{
    class SysDataBiz
    {

        public static object objSysDataBiz;
        /// <summary>
        /// Holds the updater's appid value read during static initialisation. It stays null when
        /// the updater has no such field.
        /// </summary>
        public static String keys;
        public static object objSysService;
        public static Type typeSysService; 

        public static object objSysBusinessLogic; 
        public static Type typeSysBusinessLogic;

        public static object objBusinessDataBiz;
        public static Type typeBusinessDataBiz;

        public static object objcom;
        public static Type typecom;


        public static Type typedatabiz; 
        /// <summary>
        /// Runs once before first use of the class. If any DLL is missing or the updater lacks a
        /// path field, the exception surfaces as TypeInitializationException and every later use of
        /// the class fails the same way.
        /// </summary>
        static SysDataBiz()
        {
            //访问在线升级工具
            #region   访问在线升级工具 
            
            Assembly asmcom = Assembly.LoadFrom(TOAD_FrameworkInfomation.DBSourcePath + "OnlineUpdate.dll");
            objcom = asmcom.CreateInstance("OnlineUpdate.UpdateCom", true);
            typecom = asmcom.GetType("OnlineUpdate.UpdateCom");
             
            {
                FieldInfo fi = typecom.GetField("path");
                FieldInfo fo = typecom.GetField("appid");

                if(fo!=null)
                    keys = fo.GetValue(objcom).ToString();

                // The updater starts out pointed at the source directory.
                fi.SetValue(objcom, TOAD_FrameworkInfomation.DBSourcePath);
            }

            #endregion


            Assembly asmdatabiz = Assembly.LoadFrom(TOAD_FrameworkInfomation.DBSourcePath + "databiz.dll"); 
            objSysDataBiz = asmdatabiz.CreateInstance("TSOTHER.SysDataBiz", true);
            typedatabiz = asmdatabiz.GetType("TSOTHER.SysDataBiz");

            Assembly asm = Assembly.LoadFrom(TOAD_FrameworkInfomation.DBSourcePath + "businessDataBiz.dll"); 
            objBusinessDataBiz = asm.CreateInstance("IXTATIX.DAL.BusinessDataBiz", true);
            typeBusinessDataBiz = asm.GetType("IXTATIX.DAL.BusinessDataBiz"); 

            // SPExec and SysBusinessLogic come from the same businessDataBiz.dll assembly as
            // BusinessDataBiz.
            objSysService = asm.CreateInstance("IXTATIX.DAL.SPExec", true);
            typeSysService = asm.GetType("IXTATIX.DAL.SPExec"); 

            objSysBusinessLogic = asm.CreateInstance("IXTATIX.DAL.SysBusinessLogic", true); 
            typeSysBusinessLogic = asm.GetType("IXTATIX.DAL.SysBusinessLogic");
        }

        /// <summary>
        /// Business logic initialisation runs first. Only then is the updater repointed from
        /// DBSourcePath to DBDestPath. If it throws, the updater keeps the source path and
        /// checkflag keeps its previous value; the error is logged and false returned.
        /// </summary>
        public static bool InitFrameworkInfomation()
        {

            // GetMethod with only a name throws AmbiguousMatchException if the component overloads
            // the method. That failure, like one thrown inside the invoked method, ends in the
            // catch below.
            try
            { 
                //更新系统信息
                typeSysBusinessLogic.GetMethod("InitFrameworkInfomation").Invoke(objSysBusinessLogic, null);


                //访问在线升级工具
                #region   访问在线升级工具 

                {
                    FieldInfo fi = typecom.GetField("path");  
                    fi.SetValue(objcom, TOAD_FrameworkInfomation.DBDestPath);
                }


                //标识登录未在线升级
                {
                    FieldInfo fi = typecom.GetField("checkflag");
                    fi.SetValue(objcom, false);
                }


                #endregion
            }
            catch (Exception ex)
            {
                IXTATIX.Client.Log.Logger.Writer.Error("初始化框架信息失败：" + ex.ToString());
                return false;
            }
            return true;
        }


        /// <summary>
        /// 获取SP版本
        /// </summary>
        /// <returns></returns>
        public static string GetSpVersion()
        { 
            try
            {
                // A null result and any failure both give an empty string, so callers cannot tell
                // them apart.
                object isupdate = typeSysService.GetMethod("GetSpVersion").Invoke(objSysService, null);
                if (isupdate != null)
                {
                    return isupdate.ToString();
                }
                else
                {
                    return "";
                } 
            }
            catch(Exception ex)
            {
                return "";
            }
        }
        public static int RSAUtil_Encrypt_zip(string srcPath, string tarPath)
        {
            try
            { 
                // The explicit parameter types pick the overload taking two strings.
                Type[] types = new Type[] {typeof(String), typeof(String)};
                object[] objs = new object[] {srcPath,tarPath};

                object obj = typeBusinessDataBiz.GetMethod("RSAUtil_Encrypt_zip", types).Invoke(objBusinessDataBiz, objs);
                if (obj != null)
                {
                    // The component must return a boxed int. Any other type throws
                    // InvalidCastException, is caught, and yields 0, the same value returned for
                    // null or a failed call.
                    return (int)obj;

                }
                else
                {
                    return 0;
                }
            }
            catch (Exception ex)
            {
                return 0;
            }
        }
        /// <summary>
        /// Failures here are neither logged nor reported.
        /// </summary>
        public static void WriteCloudMsgXML(string strCpcode, string strDate)
        {
            try
            {


                Type[] types = new Type[] { typeof(String), typeof(String) };
                object[] objs = new object[] { strCpcode, strDate };


                typeBusinessDataBiz.GetMethod("WriteCloudMsgXML", types).Invoke(objBusinessDataBiz, objs);

            }
            catch (Exception ex)
            {
            }
        }
        public static void Ref_sysinf(Boolean flag = false)
        {
            try
            {
                // A single bool parameter is matched; callers that omit flag pass false.
                Type[] types = new Type[] { typeof(Boolean) };
                object[] objs = new object[] { flag };
                typeBusinessDataBiz.GetMethod("Ref_sysinf", types).Invoke(objBusinessDataBiz, objs);

            }
            catch (Exception ex)
            {
            }
        }


        /// <summary>
        /// This wrapper has no try block. An exception from the component reaches the caller
        /// wrapped in TargetInvocationException, and a missing method makes the Invoke call throw
        /// NullReferenceException.
        /// </summary>
        public static void SJTQ_Vfp(object [] obj)
        {
            Type[] types = new Type[] { typeof(Object[]) };
            object[] objs = new object[] { obj };
            typeBusinessDataBiz.GetMethod("SJTQ_Vfp", types).Invoke(objBusinessDataBiz, objs);
        }
        /// <summary>
        /// 加载加密狗（组件的 YmfpAddDog），失败时忽略
        /// </summary>
        public static void YmfpAddDog()
        {
            try
            {
                // Type.EmptyTypes selects the parameterless overload.
                typeBusinessDataBiz.GetMethod("YmfpAddDog", Type.EmptyTypes).Invoke(objBusinessDataBiz, null);
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// 数据备份：参数数组 (isCloud, zipFilePath, returnValue, backUpFileName) 整体传给组件，
        /// 组件把结果写回 obj[2]；调用失败时 obj[2] 为 -91
        /// </summary>
        public static void DataBackup(object[] obj)
        {
            try
            {
                Type[] types = new Type[] { typeof(Object[]) };
                // The caller's array is wrapped as the single argument, so the component receives
                // that same array, and values it writes into it are visible to the caller.
                object[] objs = new object[] { obj };
                typeBusinessDataBiz.GetMethod("DataBackup", types).Invoke(objBusinessDataBiz, objs);
            }
            catch (Exception ex)
            {
                // Requires an array of at least three elements. With null or a shorter array the
                // catch block itself throws.
                obj[2] = -91;
            }
        }

        public static void AutoUpLoadData()
        {

            try
            {
                // Looked up by name alone and invoked with no arguments. Any failure is silently
                // ignored.
                typeBusinessDataBiz.GetMethod("AutoUpLoadData").Invoke(objBusinessDataBiz, null);
            }
            catch(Exception ex)
            { 
            
            }
        }
         
    }
}
