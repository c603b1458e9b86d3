#!/usr/bin/env python3
"""Stand-in for the QuabeLix update and licence server (UpdateEngine's URLSERVER), which cannot be
reached here. It answers UpdateEngine's commands in the QUABELIX XML it parses and prints each
request's command and values. As a licence server stand-in it refuses every access code,
registration and transfer; it only compares versions for the update check.

    python3 stubs/update_server.py --port 8765 --version 6.5 --subversion 0
"""
import argparse
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import parse_qsl, urlsplit
from xml.sax.saxutils import escape

REFUSED = {
    "LOGIN": "ACCESS_CODE_INVALID",
    "LOGIN_CHECK": "ACCESS_CODE_INVALID",
    "LOGIN_TRIAL": "ACCESS_CODE_INVALID",
    "GET_INFO": "ACCESS_CODE_INVALID",
    "CloudBackup_GetInfo": "ACCESS_CODE_INVALID",
    "TRANSFERT_SEND_INFO": "TRANFERT_INVALID_QUERY",
    "REGISTRATION": "REGISTRATION_INVALID",
}


def reply(status, params=()):
    rows = "".join('<PARAM ID="%s">%s</PARAM>' % (escape(key), escape(value)) for key, value in params)
    return "<QUABELIX><STATUS>%s</STATUS><PARAMS>%s</PARAMS></QUABELIX>" % (status, rows)


class Handler(BaseHTTPRequestHandler):
    newest = (0.0, 0)

    def do_POST(self):
        self.rfile.read(int(self.headers.get("Content-Length", 0)))
        values = dict(parse_qsl(urlsplit(self.path).query, keep_blank_values=True))
        cmd = values.pop("cmd", "")
        print(cmd, values, flush=True)
        if cmd in REFUSED:
            body = reply(REFUSED[cmd])
        elif cmd == "UPDATE_APPS_CHECK":
            body = self.update_check(values)
        else:
            body = "Error: unknown command '%s'" % cmd
        data = body.encode("ascii", "xmlcharrefreplace")
        self.send_response(200)
        self.send_header("Content-Type", "text/xml" if body.startswith("<") else "text/plain")
        self.send_header("Content-Length", str(len(data)))
        self.end_headers()
        self.wfile.write(data)

    def update_check(self, values):
        sent = (float(values.get("version", "0")), int(values.get("SubVersion", "0")))
        if sent >= self.newest:
            return reply("NO_UPDATE")
        version, subversion = self.newest
        return reply("UPDATE_FOUND", [
            ("UPDATETYPE", "ASK"),
            ("UPDATEMESSAGE", "QuabeLix %.2f-%d is available. Do you want to install it now?" % (version, subversion)),
        ])

    def log_message(self, *args):
        pass


def main():
    parser = argparse.ArgumentParser(description=__doc__.splitlines()[0])
    parser.add_argument("--port", type=int, default=8765)
    parser.add_argument("--version", type=float, default=6.5, help="newest version offered")
    parser.add_argument("--subversion", type=int, default=0, help="its sub-version")
    args = parser.parse_args()
    Handler.newest = (args.version, args.subversion)
    server = ThreadingHTTPServer(("127.0.0.1", args.port), Handler)
    print("QuabeLix update server stand-in on http://127.0.0.1:%d/apprequest, newest version %.2f-%d"
          % (args.port, args.version, args.subversion), flush=True)
    server.serve_forever()


if __name__ == "__main__":
    main()
