/*
 * Wraps a COM client for a metrics server. The first call that needs it creates the application
 * object, connects with the configured server name and port, sets the UI mode and logs in, then
 * keeps that connection for the object's lifetime. Each model operation first runs
 * checkModelOpened, which opens the requested model or switches to it. It then calls the model and
 * passes the integer result through checkReturnCode, which logs it and throws on any nonzero
 * value. Exceptions raised by the COM calls are wrapped with a message naming the failing
 * operation, and Dispose quits the application and drops both references.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using SCClient;
using SELVANO.Common;

namespace SELVANO.SELVANOSuite.WebServicesExtensions
{
    /// <summary>
    /// Holds at most one connected application and one open model at a time, both created lazily on
    /// first use.
    /// </summary>
    public class MetricsClient : IMetricsClient, IDisposable
    {
        /// <summary>
        /// Port used when the metricsserverport setting is missing or empty.
        /// </summary>
        public const int DEFAULT_PORT = 20761;

        //Metrics client
        private SCClient.SCApplication client;
        private SCClient.SCModel model;

        IContextManager context;
        /// <summary>
        /// Id of the model last opened through checkModelOpened, where 0 means none yet; openModel
        /// on its own does not update it.
        /// </summary>
        private int openModelId;

        public MetricsClient(IContextManager context)
        {
            this.context = context;
        }

        /// <summary>
        /// Connects lazily: the connect, UI-mode and login sequence runs only while client is null,
        /// so later calls return at once.
        /// </summary>
        private void checkClientOpened()
        {
            if (client == null)
            {
                //Open client (the type library's coclass of SCApplication carries the CLSID 7CB4E42E-4339-4185-9589-8CC0F11B0AE7)
                client = new SCApplication();
                int returnCode;

                // A missing or empty setting falls back to DEFAULT_PORT, so no setting gives port
                // 20761.
                string userPort = context.getOptionalApplicationSetting("metricsserverport", null);
                if (string.IsNullOrEmpty(userPort))
                {
                    userPort = DEFAULT_PORT + "";
                }

                //Connect to server
                try
                {
                    returnCode = client.ConnectToServer(context.getOptionalApplicationSetting("servername", ""), int.Parse(userPort));
                }
                catch (Exception e)
                {
                    // The wrapped message repeats the server name and port that were used, so a
                    // connection failure can be traced back to configuration.
                    throw new Exception("Error in connecting to Metrics server using following settings; " +
                        "servername: " + context.getOptionalApplicationSetting("servername", "") + 
                        ", port: " + int.Parse(userPort), e);
                }
                checkReturnCode(returnCode, "connecting to server");

                string showclient = context.getOptionalApplicationSetting("showclient", null);
                if(string.IsNullOrEmpty(showclient))
                {
                    // The showclient value goes to SetUIMode as an integer unchanged, and a
                    // missing or empty value means 0.
                    showclient = "0";
                }
                client.SetUIMode(int.Parse(showclient));

                //Log in
                try
                {
                    returnCode = client.Authenticate( context.getOptionalApplicationSetting("username", ""),
                                                              context.getOptionalApplicationSetting("password", ""),
                                                              context.getOptionalApplicationSetting("domain", null));
                }
                catch (Exception e)
                {
                    // The message reports the password only by its length, never its text.
                    throw new Exception("Error in authenticating to Metrics server using following settings; " +
                        "username: " + context.getOptionalApplicationSetting("username", "") +
                        ", domain: " + context.getOptionalApplicationSetting("domain", "") +
                        ", length of password: " + context.getOptionalApplicationSetting("password", "").Length, e);
                }
                checkReturnCode(returnCode, "authenticating to server");


            }
        }

        /// <summary>
        /// Opens the model on the already connected application and stores it in model. It neither
        /// closes a previous model nor sets openModelId; checkModelOpened handles both.
        /// </summary>
        public void openModel(int modelId)
        {
            checkClientOpened();
            int returnCode;

            //Open server model
            Object openedModel;
            try
            {
                returnCode = client.OpenModel(modelId, out openedModel);
            }
            catch (Exception e)
            {
                throw new Exception("Error in Metrics OpenModel", e);
            }
            checkReturnCode(returnCode, "opening model by id");
            // A nonzero return code throws before this cast, so model is replaced only on success.
            model = (SCModel)openedModel;
        }

        /// <summary>
        /// Does nothing when no model is open. model is cleared only after a zero return code, and
        /// openModelId is left as it was.
        /// </summary>
        private void closeModel()
        {
            if (model == null)
            {
                return;
            }

            int returnCode;

            try
            {
                returnCode = model.CloseModel();
            }
            catch (Exception e)
            {
                throw new Exception("Error in Metrics CloseModel", e);
            }
            checkReturnCode(returnCode, "closing model");
            model = null;
        }

        /// <summary>
        /// Makes modelId the current model. With model 5 open, modelId 0 keeps model 5, modelId 5
        /// does nothing, and modelId 7 closes 5, opens 7 and records 7.
        /// </summary>
        private void checkModelOpened(int modelId)
        {
            checkClientOpened();

            if(modelId == 0 && openModelId != 0)
            {
                //Model ID was not available. Do not reopen to improve performance
                return;
            }

            if (openModelId == 0)
            {
                openModel(modelId);
                openModelId = modelId;
            }else if (openModelId != modelId)
            {
                //Model was switched
                closeModel();
                openModel(modelId);
                openModelId = modelId;
            }
        }

        public void refreshDrillDown(int modelId, int targetObjectId)
        {
            checkModelOpened(modelId);

            // Guards the case where checkModelOpened returns early while no model object is held.
            if(model == null)
            {
                throw new Exception("Model is not opened");
            }
            int returnCode;

            //Edit model using client
            try
            {
                returnCode = model.RefreshDrillDown(targetObjectId);
            }
            catch (Exception e)
            {
                throw new Exception("Error in Metrics RefreshDrillDown", e);
            }
            // The task text carries the target id, so the verbose log and any error show which
            // object was involved.
            checkReturnCode(returnCode, "RefreshDrillDown (targetObjectId=\"" + targetObjectId + "\")");
        }


        public void applyInheritanceProperties(int modelId, int scorecardId, 
            string applyParameter, int applyWholeChain)
        {
            checkModelOpened(modelId);

            if (model == null)
            {
                throw new Exception("Model is not opened");
            }
            int returnCode;

            //Edit model using client
            try
            {
                returnCode = model.ApplyInheritanceProperties(scorecardId, applyParameter, applyWholeChain);
            }
            catch (Exception e)
            {
                throw new Exception("Error in Metrics ApplyInheritanceProperties", e);
            }
            checkReturnCode(returnCode, "ApplyInheritanceProperties (scorecardId=\"" + scorecardId + "\", "+
                "applyParameter=\""+applyParameter+"\", applyWholeChain=\""+applyWholeChain+"\")");
        }

        /// <summary>
        /// date is passed to Recalculate unchanged as an object; only its string form appears in
        /// the log and error text.
        /// </summary>
        public void recalculate(int modelId, int periodId, object date)
        {
            checkModelOpened(modelId);

            if (model == null)
            {
                throw new Exception("Model is not opened");
            }
            int returnCode;

            //Edit model using client
            try
            {
                returnCode = model.Recalculate(periodId, date);
            }
            catch (Exception e)
            {
                throw new Exception("Error in Metrics Recalculate", e);
            }
            checkReturnCode(returnCode, "Recalculate (periodId=\"" + periodId + "\", date=\"" + date + "\")");
        }

        /// <summary>
        /// Never uses modelName and always returns 0 on success. It still opens the client and
        /// queries the server so a connection error surfaces.
        /// </summary>
        public int getModelIdByName(string modelName)
        {
            checkClientOpened();
            //Get model ID from server by name. This is not needed in Metrics, return 0 always.
            Object models;

            int returnCode = client.GetModels(out models);
            checkReturnCode(returnCode, "getting models");
            return 0;
        }



        //Separated checkClient so we dont have duplicated code in every function
        private void checkReturnCode(int returnCode, String task)
        {
            // Every result is logged at verbose level with the task's first letter upper-cased.
            // For example, task "connecting to server" with code 0 logs "Connecting to server
            // (0)".
            context.getLogger().writeLog(task.ElementAt(0).ToString().ToUpper() + task.Substring(1) + " (" + returnCode + ")", LogLevel.Verbose);
            // Only 0 counts as success; any other code throws with the task named.
            if (returnCode != 0)
            {
                throw new Exception("SELVANO Metrics Client returned an error code " + returnCode + ". Error occurred when " +
                    task + ". (http://docs.example/2015-1/index.html?returnvalues.htm)");
            }
        }

        /// <summary>
        /// Quits the application only if one was created, without checking the Quit result.
        /// Afterwards client is null again, so the next call reconnects.
        /// </summary>
        public void Dispose()
        {
            if (client != null)
            {
                client.Quit();
            }
            model = null;
            client = null;
        }
    }
}
