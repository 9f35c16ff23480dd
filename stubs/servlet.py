"""Stand-in for the login servlet (a sign-in service), for this machine only.

HTTP on 127.0.0.1:8080. A POST with the form fields userid and password gets an XML reply:
Result "Success" with the user's two hospital codes (HospCd, HospCd2) when the pair is in
users.csv beside this file, Result "Failure" otherwise. Start: python3 stubs/servlet.py
"""
import csv
import os
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import parse_qs
from xml.sax.saxutils import escape

USERS = os.path.join(os.path.dirname(os.path.abspath(__file__)), "users.csv")


def load_users():
    """userid -> (password, hospcd, hospcd2), read from users.csv."""
    with open(USERS, encoding="utf-8") as f:
        rows = csv.reader(line for line in f if not line.startswith("#"))
        return {r[0]: (r[1], r[2], r[3]) for r in rows if len(r) >= 4}


class Handler(BaseHTTPRequestHandler):
    def do_POST(self):
        form = parse_qs(self.rfile.read(int(self.headers.get("Content-Length", 0))).decode("utf-8"))
        userid = form.get("userid", [""])[0]
        password = form.get("password", [""])[0]
        user = load_users().get(userid)
        if user and user[0] == password:
            body = "<Result>Success</Result><HospCd>%s</HospCd><HospCd2>%s</HospCd2>" % (escape(user[1]), escape(user[2]))
        else:
            body = "<Result>Failure</Result>"
        reply = ('<?xml version="1.0" encoding="UTF-8"?><Response>%s</Response>' % body).encode("utf-8")
        self.send_response(200)
        self.send_header("Content-Type", "text/xml; charset=UTF-8")
        self.send_header("Content-Length", str(len(reply)))
        self.end_headers()
        self.wfile.write(reply)


if __name__ == "__main__":
    ThreadingHTTPServer(("127.0.0.1", 8080), Handler).serve_forever()
