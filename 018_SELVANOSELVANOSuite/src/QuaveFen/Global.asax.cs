/*
 * Creates one application-wide FileStore at start-up and disposes of it at shutdown. The store
 * reads templates from the dwvtemplatesphysicalpath setting and caches items only when
 * templatecaching equals true in any letter case. Other code can fetch the store from Application
 * state under the key filestore.
 */
using System;
using System.Collections.Generic;
using System.Web.Configuration;
using SELVANO.SELVANOSuite.WebServicesExtensions;

namespace SELVANO.SELVANOSuite.QuaveFen
{
    public class Global : System.Web.HttpApplication
    {
        protected void Application_Start(object sender, EventArgs e)
        {
            string fileStorePhysicalPath = WebConfigurationManager.AppSettings["dwvtemplatesphysicalpath"];
            bool cacheFileStoreItems = WebConfigurationManager.AppSettings["templatecaching"].ToLower() == bool.TrueString.ToLower();
            var fileExtensions = new List<string> {"tpl", "" };
            Application["filestore"] = new FileStore(fileStorePhysicalPath, fileExtensions, cacheFileStoreItems ? FileStoreMode.Cache : FileStoreMode.NoCache, false);
        }

        protected void Application_End(object sender, EventArgs e)
        {
            // The cast gives null when the entry was never set, and the check below covers that
            // case.
            var fileStore = (FileStore)Application["filestore"];
            if (fileStore != null)
            {
                fileStore.Dispose();
            }
        }
    }
}
