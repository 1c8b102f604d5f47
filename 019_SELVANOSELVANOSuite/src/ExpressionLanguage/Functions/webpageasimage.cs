/*
 * Takes a screenshot of a web address through the context's screenshot service after checking the
 * size and zoom. Width and height must be at least 1 and zoom must be above 0. Zoom defaults to 1,
 * the delay to 0 ms and the timeout to 30000 ms (30 seconds).
 */
using System;
using System.Collections.Generic;

using SELVANO.SELVANOSuite.ExpressionLanguage;
using SELVANO.SELVANOSuite.WebServicesExtensions;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
    public class webpageasimage : ExpressionFunctionBase
    {
        public webpageasimage(IFunctionArguments args, IContextManager context, IDictionary<string, object> contextArguments) : base(args, context, contextArguments, 3, 6)
        {
        }

        public override object evaluate()
        {
            // Parameters
            string address = getMandatoryParameter<string>(0, false, false);
            int width = getMandatoryParameter<int>(1, false, true);
            if (width < 1) throw new Exception("Width is not valid in WebpageAsImage");

            int height = getMandatoryParameter<int>(2, false, true);
            if (height < 1) throw new Exception("Height is not valid in WebpageAsImage");

            double zoom = getOptionalParameter<double>(3, 1, false, true);
            if (zoom <= 0d) throw new Exception("Zoom is not valid in WebpageAsImage");

            int delayMilliseconds = getOptionalParameter<int>(4, 0, false, true);

            int timeoutMilliseconds = getOptionalParameter<int>(5, 30000, false, true);

            IWebpageScreenshotService screenshotService = context.getWebpageScreenshotService();
            // The result is whatever takeScreenshot returns, so the service decides its type.
            return screenshotService.takeScreenshot(address, width, height, zoom, delayMilliseconds, timeoutMilliseconds);
        }

    }
    
}
