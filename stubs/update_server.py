#!/usr/bin/env python3
"""Stand-in for the add-in's update server, which can't be had here. Not the real server.

python3 stubs/update_server.py PORT FOLDER serves FOLDER on 127.0.0.1:PORT:
  GET /versions.json  a JSON list with {"name": version, "url": address} for each <version>.msi in FOLDER
  GET /<file name>    that file's bytes
  GET /               a plain-text list of FOLDER's files
Requests in proxy form (an absolute URL) are answered by their path, whatever the host, so with
http_proxy pointing here the Downloader's connection check reaches this machine.
"""
import http.server
import json
import os
import re
import sys
import urllib.parse


class Handler(http.server.BaseHTTPRequestHandler):
    def do_GET(self):
        path = urllib.parse.urlsplit(self.path).path
        files = sorted(os.listdir(FOLDER))
        if path == "/":
            self.answer(200, "text/plain", "\n".join(files).encode())
        elif path == "/versions.json":
            host = self.headers.get("Host")
            versions = [{"name": name[:-len(".msi")], "url": f"http://{host}/{name}"}
                        for name in files if re.fullmatch(r"\d+(\.\d+){1,3}\.msi", name)]
            self.answer(200, "application/json", json.dumps(versions).encode())
        elif path[1:] in files:
            with open(os.path.join(FOLDER, path[1:]), "rb") as f:
                self.answer(200, "application/octet-stream", f.read())
        else:
            self.answer(404, "text/plain", b"not found")

    def answer(self, status, content_type, body):
        self.send_response(status)
        self.send_header("Content-Type", content_type)
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)


if __name__ == "__main__":
    PORT, FOLDER = int(sys.argv[1]), sys.argv[2]
    http.server.ThreadingHTTPServer(("127.0.0.1", PORT), Handler).serve_forever()
