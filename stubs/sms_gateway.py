#!/usr/bin/env python3
# Stand-in for the SMS gateway that ActionClass.Send_ShortMsg calls, which cannot be had here.
# It serves GET /Sms/Send?account=&password=&content=&phones= on 127.0.0.1, appends every message
# it takes to a log file, and answers as the program expects:
#   {"success":true,"msgid":"..."} or {"success":false,"error":"...","error_desc":"..."}.
# Usage: python3 stubs/sms_gateway.py PORT LOGFILE
import json
import sys
import time
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import parse_qs, urlparse

PORT = int(sys.argv[1]) if len(sys.argv) > 1 else 9879
LOG = sys.argv[2] if len(sys.argv) > 2 else "sms_gateway.log"
FIELDS = ("account", "password", "content", "phones")
sent = 0


class Handler(BaseHTTPRequestHandler):
    def do_GET(self):
        global sent
        url = urlparse(self.path)
        if url.path != "/Sms/Send":
            self.send_error(404)
            return
        query = parse_qs(url.query)
        missing = [f for f in FIELDS if not query.get(f, [""])[0].strip()]
        if missing:
            answer = {"success": False, "error": "missing_" + missing[0], "error_desc": missing[0] + " is empty"}
        else:
            sent += 1
            msgid = "%d%04d" % (int(time.time()), sent)
            with open(LOG, "a", encoding="utf-8") as f:
                f.write("%s\t%s\t%s\n" % (msgid, query["phones"][0], query["content"][0]))
            answer = {"success": True, "msgid": msgid}
        body = json.dumps(answer).encode("utf-8")
        self.send_response(200)
        self.send_header("Content-Type", "application/json; charset=utf-8")
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)

    def log_message(self, *args):
        pass


ThreadingHTTPServer(("127.0.0.1", PORT), Handler).serve_forever()
