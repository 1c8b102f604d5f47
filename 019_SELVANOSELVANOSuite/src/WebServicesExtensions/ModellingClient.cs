/*
 * Wraps a COM modelling application. The first operation creates it, connects with the configured
 * server name and port, sets a show-all or hide-all UI mode and logs in. Element operations go
 * through checkModelOpened, which opens the requested server model, or saves and closes the
 * current one and opens the new one when the id changes. Every COM result passes through
 * checkReturnCode, which logs it and throws on nonzero, and COM exceptions are wrapped with the
 * failing operation's name. openModel and closeModel keep model and openModelId in step, and
 * Dispose quits the application with a checked result and clears all state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using proguide;
using SELVANO.Common;

namespace SELVANO.SELVANOSuite.WebServicesExtensions
{
    /// <summary>
    /// Keeps at most one connected application and one open model, both created lazily and held
    /// until Dispose.
    /// </summary>
    public class ModellingClient : IModellingClient, IDisposable
    {
        private const int UIMODE_HIDE_ALL = 0;
        private const int UIMODE_SHOW_ALL = 1;

        private const int SAVE_NONE = 0;                        //  Don't save the model at all. 
        private const int SAVE_MODEL = 1;                       //  Save the model. 


        /// <summary>
        /// Port used when the modellingserverport setting is missing or empty.
        /// </summary>
        public const int DEFAULT_PORT = 4251;

        //Modeling client
        private PGApplication client;
        private PGModel model;

        private IContextManager context;
        /// <summary>
        /// Id of the open model, 0 when none; openModel sets it and closeModel resets it.
        /// </summary>
        private int openModelId;


        public ModellingClient(IContextManager context)
        {
            this.context = context;
        }

        /// <summary>
        /// Connects only while client is null, so the connect, UI-mode and login steps run once per
        /// connection.
        /// </summary>
        private void checkClientOpened()
        {
            if (client == null)
            {
                //Open client (the type library's coclass of PGApplication carries the CLSID 1592DB8C-3AD5-4A89-A19E-7C1968BB9CDE)
                client = new PGApplication();

                string userPort = context.getOptionalApplicationSetting("modellingserverport", null);
                if (string.IsNullOrEmpty(userPort))
                {
                    userPort = DEFAULT_PORT+"";
                }

                int returnCode;

                //Connect to server
                try
                {
                    // The port setting is parsed with int.Parse, so it must be a plain integer
                    // string.
                    returnCode = client.ConnectToServer(context.getOptionalApplicationSetting("servername", ""), int.Parse(userPort));
                }catch(Exception e)
                {
                    throw new Exception("Error in connecting to BizArchitecture server using following settings; " +
                        "servername: "+ context.getOptionalApplicationSetting("servername", "")+
                        ", port: "+ int.Parse(userPort), e);
                }
                checkReturnCode(returnCode, "connecting to server");

                //Set UI mode - show or not show?
                string showclient = context.getOptionalApplicationSetting("showclient", null);
                if (string.IsNullOrEmpty(showclient))
                {
                    showclient = "0";
                }
                // Only a value of exactly 1 shows the client; 0, 2 or any other integer maps to
                // hide all.
                client.SetUIMode((UIMode)(int.Parse(showclient) == 1 ? UIMODE_SHOW_ALL:UIMODE_HIDE_ALL));

                //Log in
                try
                {
                    returnCode = client.Authenticate(context.getOptionalApplicationSetting("username", ""),
                                                              context.getOptionalApplicationSetting("password", ""), 
                                                              context.getOptionalApplicationSetting("domain", ""));
                }
                catch (Exception e)
                {
                    // The message includes the username and domain but only the password's length.
                    throw new Exception("Error in authenticating to BizArchitecture server using following settings; " +
                        "username: " + context.getOptionalApplicationSetting("username", "") +
                        ", domain: " + context.getOptionalApplicationSetting("domain", "")+
                        ", length of password: "+ context.getOptionalApplicationSetting("password", "").Length, e);
                }
                checkReturnCode(returnCode, "authenticating to server");


            }
        }

        /// <summary>
        /// Saves and closes any open model before opening modelId, so switching models through here
        /// keeps edits. It uses client directly; checkModelOpened connects it first.
        /// </summary>
        public void openModel(int modelId)
        {
            closeModel(SAVE_MODEL);

            //Open server model
            Object openedModel;
            int returnCode;
            try
            {
                returnCode = client.OpenServerModel(modelId, out openedModel);
            }catch(Exception e)
            {
                throw new Exception("Error in Modeling client OpenServerModel", e);
            }
            
            checkReturnCode(returnCode, "opening server model");
            // model and openModelId change only after a zero return code. On failure no model is
            // left open, because the previous one was already closed.
            model = (PGModel)openedModel;
            openModelId = modelId;
        }

        /// <summary>
        /// save is SAVE_NONE or SAVE_MODEL and is handed to CloseModel unchanged; with no model
        /// open this does nothing.
        /// </summary>
        private void closeModel(int save)
        {
            if(model == null)
            {
                return;
            }
            int returnCode;
            try
            {
                returnCode = model.CloseModel(save);
            }catch(Exception e)
            {
                throw new Exception("Error in Modeling client CloseModel", e);
            }
            
            checkReturnCode(returnCode, "closing model");
            model = null;
            // Resetting the id makes the next checkModelOpened open a model again, even for the
            // same id.
            openModelId = 0;
        }

        /// <summary>
        /// Discards unsaved edits; the next model operation reopens a model from the server.
        /// </summary>
        public void closeModelWithoutSaving()
        {
            closeModel(SAVE_NONE);
        }

        /// <summary>
        /// With model 5 open, modelId 0 keeps 5, modelId 5 does nothing, and modelId 7 saves and
        /// closes 5, then opens 7. With no model open, the given id is opened, including 0.
        /// </summary>
        private void checkModelOpened(int modelId)
        {
            checkClientOpened();

            if (modelId == 0 && openModelId != 0)
            {
                //Model ID was not available. Do not reopen to improve performance
                return;
            }

            if (openModelId == 0)
            {
                openModel(modelId);
                openModelId = modelId;
            }else if(openModelId != modelId)
            {
                //Model was switched
                closeModel(SAVE_MODEL);
                openModel(modelId);
                openModelId = modelId;
            }
        }

        public int createElement(int modelId, string typename, string elementName, string parameters)
        {
            checkModelOpened(modelId);

            object targetId = null;
            int returnCode;

            //Edit model using client
            try
            {
                // targetId receives the new element's id by reference and is unboxed to int on
                // return, so a non-int result throws InvalidCastException.
                returnCode = model.CreateElement(typename, elementName, parameters, ref targetId);
            }
            catch (Exception e)
            {
                throw new Exception("Error in Modeling client CreateElement", e);
            }
            checkReturnCode(returnCode, "creating element (typename=\"" + typename + "\", name=\"" + elementName + "\", parameters=\"" + parameters + "\")");
            return (int)targetId;
        }

        public string createInstance(int modelId, int elementId, string parameters)
        {
            checkModelOpened(modelId);

            int returnCode;
            object newItems = null;
            try
            {
                // newItems is returned cast to string, in whatever form CreateInstance fills it.
                returnCode = model.CreateInstance(elementId, parameters, ref newItems);
            }
            catch (Exception e)
            {
                throw new Exception("Error in Modeling client CreateInstance", e);
            }
            checkReturnCode(returnCode, "creating element instance for elementId=\"" + elementId + "\" with parameters \"" + parameters + "\"");
            return (string)newItems;
        }


        public void setProperty(int modelId, int elementId, string propertyName, object value)
        {
            checkModelOpened(modelId);

            int returnCode;

            try
            {
                returnCode = model.SetProperty(elementId, propertyName, value);
            }
            catch (Exception e)
            {
                throw new Exception("Error in Modeling client SetProperty", e);
            }

            // Builds a log-friendly form of value: a string as is, an n-by-3 int array as colour
            // triples, and anything else as an empty string. For example, {{255,0,0},{0,128,255}}
            // has Length 6, which gives 2 rows and "(255,0,0),(0,128,255)".
            string visualValue = "";
            if (value is string)
            {
                visualValue = (String)value;
            }else if(value is int[,])
            {
                int[,] vals = (int[,])value;
                List<string> colorValues = new List<string>();
                for(int i = 0; i < vals.Length/3; i++)
                {
                    colorValues.Add("(" + vals[i,0] + "," + vals[i, 1] + "," + vals[i, 2] + ")");
                }
                visualValue = string.Join(",", colorValues.ToArray());
            }
            // The log entry is written, and any error thrown, only after the set call and after
            // the value text is built.
            checkReturnCode(returnCode, "setting property (elementId=\"" + elementId + "\", property=\"" + propertyName + "\", value=\""+ visualValue+"\")");
        }

        public object getProperty(int modelId, int elementId, string propertyName)
        {
            checkModelOpened(modelId);

            int returnCode;
            object val;
            try
            {
                returnCode = model.GetProperty(elementId, propertyName, out val);
            }
            catch (Exception e)
            {
                throw new Exception("Error in Modeling client GetProperty", e);
            }
            checkReturnCode(returnCode, "getting property (elementId=\"" + elementId + "\", property=\"" + propertyName + "\")");
            return val;
        }

        public int deleteElement(int modelId, int elementId, string parameters)
        {
            checkModelOpened(modelId);

            int returnCode;

            try
            {
                returnCode = model.DeleteElement(elementId, parameters);
            }
            catch (Exception e)
            {
                throw new Exception("Error in Modeling client DeleteElement", e);
            }
            checkReturnCode(returnCode, "deleting element (elementId=\"" + elementId + "\", parameters=\"" + parameters + "\")");
            // Returns the id it was given, not a value from the server.
            return elementId;
        }

        /// <summary>
        /// Saves in place without closing and does nothing when no model is open. COM exceptions
        /// thrown here are not wrapped.
        /// </summary>
        public void saveModel()
        {
            if (model == null)
            {
                return;
            }
            int returnCode = model.SaveModel();
            checkReturnCode(returnCode, "saving model");
        }

        public int getModelIdByName(string modelName)
        {
            checkClientOpened();

            Object models;
            int returnCode;
            try
            {
                returnCode = client.GetServerModels(out models);
            }catch(Exception e)
            {
                throw new Exception("Error in Modeling client GetServerModels", e);
            }
            
            checkReturnCode(returnCode, "getting server models");
            // Each row is taken to span 14 columns, so Length/14 is the row count. For example, 3
            // models give Length 42 and 3 rows.
            Object[,] modelsBasicArr = (Object[,])models;

            //Loop modelsBasicArr, each row holds the model id in column 1 and the model name in column 9
            for (int i = 0; i < modelsBasicArr.Length/14; i++)
            {
                if ((String)modelsBasicArr[i, 9] == modelName)
                {
                    return (int)modelsBasicArr[i, 1];
                }
            }
            // The first row whose name matches exactly wins; when none matches, an exception is
            // thrown.
            throw new Exception("model with name \"" + modelName + " \" was not found");
        }


        //Separated checkClient with both client and model so we dont have duplicated code in every function
        private void checkReturnCode(int returnCode, String task)
        {
            // Logs every result at verbose level with the task's first letter upper-cased, then
            // throws on any nonzero code.
            context.getLogger().writeLog(task.ElementAt(0).ToString().ToUpper() + task.Substring(1) + " (" + returnCode + ")", LogLevel.Verbose);
            if (returnCode != 0)
            {
                throw new Exception("SELVANO Modelling Client returned an error code " + returnCode + ". Error occurred when " +
                    task + ". (http://docs.example/2019-1/index.html?returnvalues.htm)");
            }
        }

        /// <summary>
        /// Quit(0) is checked, so a nonzero result throws before model, client and openModelId are
        /// cleared.
        /// </summary>
        public void Dispose()
        {
            if (client != null)
            {
                int returnCode = client.Quit(0);
                checkReturnCode(returnCode, "closing client");
            }
            model = null;
            client = null;
            openModelId = 0;
        }

        /// <summary>
        /// Joins the pairs as key=value with semicolons, in the dictionary's enumeration order. For
        /// example, {a:1, b:2} gives "a=1;b=2" and an empty dictionary gives an empty string. Keys
        /// and values are not escaped.
        /// </summary>
        public static string parametersDictionaryToString(Dictionary<string, string> inputDictionary)
        {
            List<string> paramList = new List<string>();
            foreach (String key in inputDictionary.Keys)
            {
                paramList.Add(key + "=" + inputDictionary[key]);
            }
            return String.Join(";", paramList.ToArray());
        }
    }
}
