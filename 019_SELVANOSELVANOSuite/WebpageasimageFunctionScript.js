// Run by phantomjs for WebpageScreenshotService: reads one JSON request a line from stdin
// ({pageUrl, width, height, zoom, renderingDelay, timeout}), renders the page and writes
// "imagedata:" and the PNG as base64 on one line; "exit" ends it. A height of 0 keeps the whole page.
var system = require('system');
var webpage = require('webpage');

function next() {
    var line = system.stdin.readLine();
    if (line === null || line.replace(/\s/g, '') === 'exit') {
        phantom.exit(0);
        return;
    }
    var options = JSON.parse(line);
    var page = webpage.create();
    page.viewportSize = { width: options.width * options.zoom, height: (options.height || options.width) * options.zoom };
    page.zoomFactor = options.zoom;
    if (options.timeout > 0) {
        page.settings.resourceTimeout = options.timeout;
    }
    page.open(options.pageUrl, function (status) {
        if (status !== 'success') {
            console.log('error: loading ' + options.pageUrl + ' failed');
        }
        setTimeout(function () {
            if (options.height > 0) {
                page.clipRect = { top: 0, left: 0, width: options.width * options.zoom, height: options.height * options.zoom };
            }
            console.log('imagedata:' + page.renderBase64('PNG'));
            page.close();
            next();
        }, options.renderingDelay);
    });
}

next();
